/*
 * Cinematic black-bars window. While it is shown, the UI service reports a running camera sequence
 * and tooltips are hidden; both flags are restored when the hide finishes. It exposes the bars'
 * visible height to other windows and an optional full black screen whose fade time is set by
 * scaling its show animation. Every visibility change marks the narrator subtitle window dirty.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class BlackBarsWindow : UIWindow
	{
		[SerializeField]
		private UITransform visibleGroup;

		[SerializeField]
		private UIShowable blackScreenShowable;

		public float VisibleHeight
		{
			get
			{
				// Prefers the largest Height the show animation reaches for visibleGroup, so
				// callers get the open size even mid-animation. Falls back to the current Height
				// when there is no animator or no such item.
				float? maxAnimatedHeight = base.ShowAnimator?.FindItem<float>(Cyrotor.UI.Styles.ItemIdentifiers.Height, visibleGroup)?.Max;
				if (!maxAnimatedHeight.HasValue)
				{
					return visibleGroup.Height;
				}
				return maxAnimatedHeight.GetValueOrDefault();
			}
		}

		public void UpdateBlackScreenVisibility(bool state, float fadeDuration)
		{
			if (blackScreenShowable != null)
			{
				UIAnimatorComponent showAnimator = blackScreenShowable.ShowAnimator;
				if (showAnimator != null)
				{
					// The black screen animation is expected to last 1 without DurationFactor
					// (checked in Load), so the factor set here becomes the fade length. For
					// example, 0.5 halves it.
					showAnimator.DurationFactor = fadeDuration;
				}
				blackScreenShowable.UpdateVisibility(state, false);
			}
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			IUIService service = Services.GetService<IUIService>();
			service.IsCameraSequenceRunning = true;
			service.AreTooltipsVisible = false;
		}

		protected override void OnEndHide(bool instant)
		{
			base.OnEndHide(instant);
			IUIService service = Services.GetService<IUIService>();
			service.IsCameraSequenceRunning = false;
			service.AreTooltipsVisible = true;
			if (blackScreenShowable != null)
			{
				// The black screen is dropped instantly so the next showing starts without it.
				blackScreenShowable.Hide(instant: true);
			}
		}

		protected override void Load()
		{
			base.Load();
			if (blackScreenShowable != null)
			{
				UIAnimatorComponent showAnimator = blackScreenShowable.ShowAnimator;
				if (showAnimator != null)
				{
					blackScreenShowable.LoadIfNecessary();
					showAnimator.LoadIfNecessary();
					// Dividing by DurationFactor recovers the unscaled duration, which must be 1
					// for UpdateBlackScreenVisibility's fadeDuration to map directly to a fade
					// length.
					if (!Mathf.Approximately(showAnimator.ComputeDuration() / showAnimator.DurationFactor, 1f))
					{
						Diagnostics.LogWarning("[BlackBarsWindow] BlackScreen animation duration should stay equal to 1, without consideration of DurationFactor.");
					}
				}
			}
		}

		protected override void OnVisibilityChanged(UIAbstractShowable.VisibilityState oldState, UIAbstractShowable.VisibilityState newState)
		{
			base.OnVisibilityChanged(oldState, newState);
			WindowsUtils.GetWindow<NarratorSubtitleWindow>()?.Dirtyfy();
		}
	}
}
