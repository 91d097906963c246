// Stand-in for the game's effects CameraRenderEnvironment.
namespace Cyrotor.Mercury.Fx.Rendering
{
	public class CameraRenderEnvironment
	{
		public UnityEngine.Camera Camera;
		public UnityEngine.Rendering.CullingResults CullResults;
		public UnityEngine.Rendering.ScriptableRenderContext RenderContext;
	}
}
