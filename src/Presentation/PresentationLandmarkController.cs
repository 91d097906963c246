using System.Collections;

namespace Cyrotor.Mercury.Presentation
{
	/// <summary>
	/// The presentation's controller of the landmarks: it makes itself known to the presentation
	/// while it runs.
	/// </summary>
	public class PresentationLandmarkController : PresentationController
	{
		public override IEnumerator DoStart()
		{
			this.OnPresentationControllerStarting();
			Presentation.PresentationLandmarkController = this;
			this.OnPresentationControllerStarted();
			yield break;
		}

		public override IEnumerator DoShutdown()
		{
			Presentation.PresentationLandmarkController = null;
			this.OnPresentationControllerShutdown();
			yield break;
		}
	}
}
