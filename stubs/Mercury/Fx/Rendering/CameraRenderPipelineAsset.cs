// Stand-in for the game's effects CameraRenderPipelineAsset.
namespace Cyrotor.Mercury.Fx.Rendering
{
	public class CameraRenderPipelineAsset
	{
	}
}
