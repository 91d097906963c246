/*
 * Drives the turn timer panel: a gauge animation scrubbed to the elapsed fraction, a label with
 * the remaining seconds, style tags for the timer type and warning, and a looping warning
 * animation. SpecificUpdate and OnBeginShow call RefreshGauge, which restarts the show when the
 * timer data frame changes, calls Dirtyfy when the whole elapsed second moves, and sets the gauge
 * position. Refresh rebuilds the label, tags and warning state at most once per elapsed second.
 * OnPresentationStarted resets both caches to -1 so the next frame and second always count as
 * changed.
 */
using UnityEngine;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.Session;
using Cyrotor.UI.Bindings;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Animations;
using Cyrotor.UI;
using Cyrotor.UI.Scenes;
using Cyrotor.Extensions;
using Cyrotor.UI.Audio;
using Cyrotor.Mercury.Interop.AI;
using Cyrotor.UI.Tooltips;

namespace Cyrotor.Mercury.UI
{
	public class EndTurnWindow_Timers : UIPanel
	{
		// Inspector Fields
		[SerializeField]
		private UIAnimatorComponent animator;
		[SerializeField]
		private UILabel timeLabel;
		[SerializeField]
		private UIAnimatorComponent warningAnimator;
		[SerializeField]
		private StyleAdditionalTagListeners styleTagsListeners;

		// Private Fields
		private int lastEllapsedSeconds = -1;
		private int lastFrame = -1;
		private bool hasWarningAnimation;

		public void OnPresentationStarted()
		{
			this.lastFrame = -1;
			this.lastEllapsedSeconds = -1;
		}

		public void OnPresentationShuttingDown()
		{
		}

		public void RefreshVisibility()
		{
			TurnTimerControllerSnapshot turnTimerControllerSnapshot = Snapshots.TurnTimerControllerSnapshot;
			// Visible only once the snapshot has been refreshed since start, the timer type is not
			// None and the timer is running.
			bool isVisible = turnTimerControllerSnapshot.HasBeenRefreshedSinceStarted && turnTimerControllerSnapshot.PresentationData.TimerType != TurnTimerTypes.None && turnTimerControllerSnapshot.PresentationData.TimerIsRunning;
			this.UpdateVisibility(isVisible, false);
		}

		protected override void Load()
		{
			this.warningAnimator.LoadIfNecessary();
			base.Load();
			this.styleTagsListeners.Reload();
			this.warningAnimator.UITransform.VisibleGloballyChange += this.WarningAnimator_VisibleGloballyChange;
		}

		protected override void Unload()
		{
			this.warningAnimator.UITransform.VisibleGloballyChange -= this.WarningAnimator_VisibleGloballyChange;
			this.styleTagsListeners.Unload();
			base.Unload();
		}

		protected override bool IsReadyForShowing()
		{
			return Snapshots.TurnTimerControllerSnapshot.HasBeenRefreshedSinceStarted;
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);

			this.RefreshGauge();
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();

			this.RefreshGauge();
		}

		protected override void Refresh()
		{
			base.Refresh();

			const float warningRatio = 0.25f;

			TurnTimerControllerSnapshot turnTimerControllerSnapshot = Snapshots.TurnTimerControllerSnapshot;
			int ellapsedSeconds = Snapshots.TurnTimerControllerSnapshot.PresentationData.Timer.ElapsedSeconds;

			if(ellapsedSeconds == this.lastEllapsedSeconds)
			{
				return;
			}
			float ratio = (float)turnTimerControllerSnapshot.PresentationData.Timer.ElapsedSeconds / (float)turnTimerControllerSnapshot.PresentationData.TotalTimerTime;
			// A warning applies when less than a quarter of the total remains: with 120 s total,
			// 95 s elapsed gives a ratio of 0.79 and 0.21 left, which is a warning; at 90 s
			// exactly 0.25 is left, which is not below 0.25.
			bool isWarning = 1.0f - ratio < warningRatio;

			int remainingSeconds = (turnTimerControllerSnapshot.PresentationData.TotalTimerTime - turnTimerControllerSnapshot.PresentationData.Timer.ElapsedSeconds);
			// Once elapsed time passes the total, the remainder is negative and the label is
			// hidden; otherwise it reads, for example, 25' for 25 seconds.
			this.timeLabel.UITransform.VisibleSelf = remainingSeconds >= 0;
			this.timeLabel.Text = remainingSeconds.ToString() + "'";

			// Tags are cleared and rebuilt each time and applied once at the end, so a previous
			// second's Warning tag does not linger.
			this.styleTagsListeners.ClearTags(false, false);

			switch (turnTimerControllerSnapshot.PresentationData.TimerType)
			{
				case TurnTimerTypes.Turn:
					this.styleTagsListeners.AddTag(TimerTag, false, false);
					break;
				case TurnTimerTypes.LastPlayer:
					this.styleTagsListeners.AddTag(LastPlayerTag, false, false);
					break;
			}

			if (isWarning)
			{
				this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Warning, false, false);
			}

			this.styleTagsListeners.ApplyTags(false);

			// The LastPlayer timer keeps the warning animation on regardless of the time left.
			this.hasWarningAnimation = isWarning || turnTimerControllerSnapshot.PresentationData.TimerType == TurnTimerTypes.LastPlayer;
			// If the animator is not visible now, WarningAnimator_VisibleGloballyChange applies
			// the stored flag when it becomes visible.
			if (this.warningAnimator.UITransform.VisibleGlobally)
			{
				this.RefreshWarningAnimator();
			}

			this.lastEllapsedSeconds = ellapsedSeconds;
		}

		#region Internal
		private void RefreshGauge()
		{
			TurnTimerControllerSnapshot turnTimerControllerSnapshot = Snapshots.TurnTimerControllerSnapshot;

			if (turnTimerControllerSnapshot != null && turnTimerControllerSnapshot.HasBeenRefreshedSinceStarted && turnTimerControllerSnapshot.PresentationData.TimerType != TurnTimerTypes.None)
			{

				bool frameChanged = this.lastFrame != turnTimerControllerSnapshot.PresentationData.Frame;
				this.lastFrame = turnTimerControllerSnapshot.PresentationData.Frame;
				if (frameChanged)
				{
					// A new timer data frame hides the panel instantly and then shows it again,
					// replaying the show transition.
					Hide(true);
					Show(false);
				}
				int ellapsedSeconds = turnTimerControllerSnapshot.PresentationData.Timer.ElapsedSeconds;
				if (this.lastEllapsedSeconds != ellapsedSeconds)
				{
					this.Dirtyfy();
				}

				double ellapsedTime = turnTimerControllerSnapshot.PresentationData.Timer.ElapsedMilliseconds;
				double totalTimerTime = turnTimerControllerSnapshot.PresentationData.TotalTimerTime * 1000d;

				// Uses milliseconds so the gauge moves smoothly between whole seconds: 30000 ms of
				// a 120 s timer gives 0.25, and the clamp holds overruns at 1.
				float ratio = Mathf.Clamp01((float)(ellapsedTime / totalTimerTime));

				this.animator.ResetAtRatio(ratio, true);
			}
		}

		private void RefreshWarningAnimator()
		{
			if (this.hasWarningAnimation)
			{
				// Starting always rewinds first so the loop plays from its beginning; stopping
				// pauses and then rewinds.
				this.warningAnimator.ResetToBeginning(true);
				this.warningAnimator.Play();
			}
			else
			{
				this.warningAnimator.Pause();
				this.warningAnimator.ResetToBeginning(true);
			}
		}

		private void WarningAnimator_VisibleGloballyChange(bool visibleGlobally)
		{
			if (visibleGlobally)
			{
				this.RefreshWarningAnimator();
			}
		}
		#endregion

		#region Tags and Styles
		private static readonly StaticString TimerTag = new StaticString("Timer");
		private static readonly StaticString LastPlayerTag = new StaticString("LastPlayer");
		#endregion
	}
}
