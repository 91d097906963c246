/*
 * Tells the UI service that a camera sequence has started when the action starts, and that it has
 * stopped when the action stops with RestoreAtEnd set; both calls are skipped if no IUIService is
 * registered.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.UI;

namespace Cyrotor.Mercury.Presentation
{
	public class CameraSequenceActionProgress_CinematicMode : CameraSequenceActionProgress<CameraSequenceAction_CinematicMode>
	{
		protected override void OnActionStart()
		{
			IUIService service = Services.GetService<IUIService>();
			if (service != null)
			{
				service.OnCameraSequenceStarted();
			}
		}

		protected override void OnActionUpdate()
		{
		}

		protected override void OnActionEnd()
		{
		}

		protected override void OnActionStop()
		{
			if (!action.RestoreAtEnd)
			{
				return;
			}
			IUIService service = Services.GetService<IUIService>();
			if (service != null)
			{
				service.OnCameraSequenceStopped();
			}
		}
	}
}
