// Stand-in for the game's effects CameraRenderPipeline.
namespace Cyrotor.Mercury.Fx.Rendering
{
	public class CameraRenderPipeline
	{
		public enum Camera
		{
			None = 0,
			TryGetCullingParameters = 1,
		}

		public static void Dispose()
		{
		}
	}
}
