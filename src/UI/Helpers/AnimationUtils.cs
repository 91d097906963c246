/*
 * Static helpers for animated UI. The lookup helpers return an owner's animation item or its
 * interpolator, or null when the controller or item is missing. A label setter acts only when a
 * tracked value changes. The animator helpers drive one or two animators toward a forward or
 * backward end, and the two-animator overload snaps the opposite animator to ratio 0 before
 * playing the requested one through the single-animator overload.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI.Helpers
{
	public static class AnimationUtils
	{
		public static ItemType FindItem<ItemType>(IUIAnimationControllerOwner animationControllerOwner, UIComponent target = null) where ItemType : class, IUIAnimationItem
		{
			IUIAnimationController animationController = animationControllerOwner.AnimationController;
			if ((object)animationController == null)
			{
				return null;
			}
			return animationController.FindItem<ItemType>(target);
		}

		public static IUIAnimationInterpolator FindItemInterpolator<ItemType>(IUIAnimationControllerOwner animationControllerOwner) where ItemType : class, IUIAnimationItem
		{
			ItemType item = FindItem<ItemType>(animationControllerOwner);
			if ((object)item == null)
			{
				return null;
			}
			return item.Interpolator;
		}

		public static InterpolatorType FindItemInterpolator<ItemType, InterpolatorType>(IUIAnimationControllerOwner animationControllerOwner) where ItemType : class, IUIAnimationItem where InterpolatorType : class, IUIAnimationInterpolator
		{
			return FindItemInterpolator<ItemType>(animationControllerOwner) as InterpolatorType;
		}

		/// <summary>
		/// Equals gates the update, so the label and animation change only on a real difference,
		/// and oldValue is written back by ref. A null or empty formattedText falls back to
		/// newValue.ToString(), and the fuzzy animator restarts by snapping to 0 and then animating
		/// to 1.
		/// </summary>
		public static void ApplyValueChangeToLabelIFN<T>(ref T oldValue, T newValue, UILabel label, string formattedText = "", FuzzyFloatAnimator fuzzyFloatAnimator = null) where T : IEquatable<T>
		{
			if (!oldValue.Equals(newValue))
			{
				if (fuzzyFloatAnimator != null)
				{
					fuzzyFloatAnimator.AnimateTo(0f, instant: true);
					fuzzyFloatAnimator.AnimateTo(1f, instant: false);
				}
				label.Text = (string.IsNullOrEmpty(formattedText) ? newValue.ToString() : formattedText);
				oldValue = newValue;
			}
		}

		public static void PlayAnimatorIfNecessary(UIAnimatorComponent animator, bool forward, bool instant = false)
		{
			if (instant)
			{
				if (animator.InProgress)
				{
					animator.Pause();
				}
				animator.ResetAtRatio(forward ? 1f : 0f, true);
			}
			else
			{
				// Direction is set even while running, so an animation in progress can turn
				// around. Only an idle animator is reset to the opposite end (0 for forward, 1 for
				// backward) and then played.
				animator.IsReversed = !forward;
				if (!animator.InProgress)
				{
					animator.ResetAtRatio(forward ? 0f : 1f, true);
					animator.Play();
				}
			}
		}

		public static void PlayAnimatorIfNecessary(UIAnimatorComponent forwardAnimator, UIAnimatorComponent backwardAnimator, bool forward, bool instant = false)
		{
			if (forward)
			{
				// An animator already at ratio 1 is skipped, so repeating the same direction does
				// nothing.
				if (forwardAnimator.ComputeCurrentRatio() < 1f)
				{
					PlayAnimatorIfNecessary(backwardAnimator, !forward, instant: true);
					PlayAnimatorIfNecessary(forwardAnimator, forward, instant);
				}
			}
			else if (backwardAnimator.ComputeCurrentRatio() < 1f)
			{
				PlayAnimatorIfNecessary(forwardAnimator, forward, instant: true);
				PlayAnimatorIfNecessary(backwardAnimator, !forward, instant);
			}
		}
	}
}
