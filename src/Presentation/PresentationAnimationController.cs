/*
 * Owns the presentation layer's AnimationSequencer: it is created and initialized on start,
 * stepped once per update and released on shutdown.
 */
using System.Collections;
using Cyrotor.Mercury.Animation;

namespace Cyrotor.Mercury.Presentation
{
	public class PresentationAnimationController : PresentationController
	{
		public AnimationSequencer AnimationSequencer;

		public override IEnumerator DoStart()
		{
			OnPresentationControllerStarting();
			AnimationSequencer = new AnimationSequencer();
			AnimationSequencer.Initialize();
			Presentation.PresentationAnimationController = this;
			OnPresentationControllerStarted();
			yield break;
		}

		public override IEnumerator DoShutdown()
		{
			Presentation.PresentationAnimationController = null;
			OnPresentationControllerShutdown();
			// After release the field is nulled, so a repeated shutdown does not release the
			// sequencer twice.
			if (AnimationSequencer != null)
			{
				AnimationSequencer.Release();
				AnimationSequencer = null;
			}
			yield break;
		}

		internal override void OnUpdate()
		{
			base.OnUpdate();
			AnimationSequencer.UpdateAnimation();
		}
	}
}
