// Stand-in for the game's effects CameraRenderPipeline.
namespace Cyrotor.Mercury.Fx.Rendering
{
	public class CameraRenderPipeline
	{
	}
}
