/*
 * Countdown panel that is shown while a caller's stopwatch runs below a maximum duration. Refresh
 * compares the incoming stopwatch with the one stored at the last Bind: it hides the panel when
 * the input stops being valid, and rebinds when nothing is running or the timer has restarted.
 * While the panel is shown, every update moves the animator to the elapsed fraction. It also
 * toggles a Warning style tag when under a quarter of the time remains, and hides the panel once
 * the time is up.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class BattleScreen_Timer : UIPanel
	{
		public const float WarningRatio = 0.25f;


		/// <summary>
		/// -1 while unbound; otherwise the duration limit in whole seconds.
		/// </summary>
		private int timerTimeInSeconds = -1;


		[SerializeField]
		private UIAnimatorComponent animator;

		[SerializeField]
		private StyleAdditionalTagListeners styleAdditionalTagListeners;


		private Stopwatch stopWatch;
		private bool isInWarningZone;


		public void Refresh(ref Stopwatch stopwatch, int maximumDuration, bool instant = false)
		{
			bool timerValid = IsTimerValid(ref stopwatch, maximumDuration);

			if (!timerValid && stopWatch.IsRunning)
			{
				Unbind(instant);
			}
			// A stored elapsed time larger than the incoming one means the timer restarted. For
			// example, stored 12s and incoming 2s triggers a rebind.
			if (timerValid && (!stopWatch.IsRunning || stopWatch.ElapsedSeconds > stopwatch.ElapsedSeconds))
			{
				Bind(ref stopwatch, maximumDuration, instant);
			}
		}

		public void Clear()
		{
			Unbind(true);
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();

			if (!base.Shown)
			{
				return;
			}

			// Reaching the limit hides the panel with animation, even if Refresh is never called
			// again.
			if (stopWatch.ElapsedSeconds >= timerTimeInSeconds)
			{
				Unbind(false);
			}
			else
			{
				RefreshGauge();
			}
		}

		protected override void Load()
		{
			base.Load();
			styleAdditionalTagListeners.Reload();
		}

		protected override void Unload()
		{
			styleAdditionalTagListeners.Unload();
			base.Unload();
		}

		private static bool IsTimerValid(ref Stopwatch stopwatch, int maximumDuration)
		{
			// Requiring maximumDuration > 0 also keeps RefreshGauge from dividing by zero.
			return stopwatch.IsRunning && stopwatch.ElapsedSeconds < maximumDuration && maximumDuration > 0;
		}

		private void Bind(ref Stopwatch stopwatch, int maximumDuration, bool instant = false)
		{
			stopWatch = stopwatch;
			timerTimeInSeconds = maximumDuration;

			RefreshGauge();
			Show(instant);
		}

		private void Unbind(bool instant = false)
		{
			Hide(instant);

			stopWatch = default;
			timerTimeInSeconds = -1;
		}

		private void RefreshGauge()
		{
			// With a 30s limit and 24000 ms elapsed, the ratio is 0.8; the remaining 0.2 is below
			// WarningRatio, so the Warning tag is applied.
			float elapsedRatio = (float)stopWatch.ElapsedMilliseconds / (timerTimeInSeconds * 1000f);
			
			animator.ResetAtRatio(elapsedRatio, true);
			
			bool inWarningZone = (1f - elapsedRatio) < WarningRatio;
			// Tags are re-applied only when the zone changes, not on every frame.
			if (inWarningZone != isInWarningZone)
			{
				isInWarningZone = inWarningZone;
				RefreshTags();
			}
		}

		private void RefreshTags()
		{
			styleAdditionalTagListeners.ClearTags(false, false);
			if (isInWarningZone)
			{
				styleAdditionalTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Warning, false, false);
			}
			styleAdditionalTagListeners.ApplyTags(false);
		}
	}
}
