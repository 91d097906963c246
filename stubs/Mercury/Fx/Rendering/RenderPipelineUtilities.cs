// Stand-in for the game's effects RenderPipelineUtilities.
namespace Cyrotor.Mercury.Fx.Rendering
{
	public class RenderPipelineUtilities
	{
		public static int PresentationPawnOpaqueLayer;

		public static void BindCameraMatrixUniforms(UnityEngine.Camera arg0, UnityEngine.Vector2 arg1, UnityEngine.Vector2 arg2, UnityEngine.Rect arg3, object arg4, bool arg5, bool arg6, out UnityEngine.Matrix4x4 arg7, out UnityEngine.Matrix4x4 arg8)
		{
			arg7 = default;
			arg8 = default;
		}

		public static void BindCameraUniforms(Cyrotor.Mercury.Fx.Rendering.CameraRenderEnvironment arg0, bool arg1, bool arg2)
		{
		}

		public static void RenderAllOpaqueRenderers(Cyrotor.Mercury.Fx.Rendering.CameraRenderEnvironment arg0)
		{
		}

		public static void RenderAllTransparentRenderers(Cyrotor.Mercury.Fx.Rendering.CameraRenderEnvironment arg0)
		{
		}
	}
}
