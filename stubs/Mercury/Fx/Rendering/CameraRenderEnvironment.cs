// Stand-in for the game's effects CameraRenderEnvironment.
namespace Cyrotor.Mercury.Fx.Rendering
{
	public class CameraRenderEnvironment
	{
	}
}
