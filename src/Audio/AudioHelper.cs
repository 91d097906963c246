/*
 * Fetches the camera of a render context's CameraGraphicService, returning false with a null
 * camera when the service or its camera is absent.
 */
using Cyrotor.Graphics;
using UnityEngine;
namespace Cyrotor.Mercury.Audio {
	public static class AudioHelper {
		public static bool TryGetCamera(int renderContext, out Camera camera) {
			camera = null;
			// The warning setting is zeroed only for this lookup and restored afterwards, so other
			// lookups keep their setting.
			int warnAboutFailedDependencies = RenderContextAccess.WarnAboutFailedDependencies;
			RenderContextAccess.WarnAboutFailedDependencies = 0;
			CameraGraphicService service = RenderContextAccess.GetInstance<CameraGraphicService>(renderContext);
			RenderContextAccess.WarnAboutFailedDependencies = warnAboutFailedDependencies;
			if (service == null) {
				return false;
			}
			camera = service.Camera;
			if (camera == null) {
				return false;
			}
			return true;
		}
	}
}
