using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Toggle whose handle animation follows the toggle state. Both SetState overloads, a user
	/// switch and Load each end in PlayAnimationIFN. That method snaps the animator to the state
	/// when told to or when the item is hidden, and otherwise plays it forward or reversed.
	/// </summary>
	public class BattleActionItem_ToggleWithSlider : BattleActionItem_Toggle
	{
		#region Fields - Serialized

		[UnityEngine.Header("Toggle With Slider")]
		[UnityEngine.SerializeField]
		private UIAnimatorComponent handleGripLeftAnimator;

		#endregion
		#region Methods

		public override void SetState(bool value)
        {
			base.SetState(value);

			this.PlayAnimationIFN(instant: false);
        }

		/// <summary>
		/// A call with one argument resolves to the override above, which always animates; passing
		/// instant here lets the caller snap instead.
		/// </summary>
		public void SetState(bool state, bool instant = false)
		{
			this.toggle.State = state;

			this.PlayAnimationIFN(instant);
		}

		protected override void Load()
        {
			this.handleGripLeftAnimator.LoadIfNecessary();
			base.Load();

			// Snaps to the loaded state so the handle doesn't animate on first display.
			this.PlayAnimationIFN(instant: true);
        }

		protected override void Toggle_Switch(IUIToggle toggle, bool state)
        {
			base.Toggle_Switch(toggle, state);

			this.PlayAnimationIFN(instant: false);
        }

		private void PlayAnimationIFN(bool instant = false)
		{
			// A hidden item always snaps, since its animation would not be seen.
			instant |= !this.UITransform.VisibleGlobally;

			// A running animation is paused before it is snapped or restarted.
			if (this.handleGripLeftAnimator.InProgress)
			{
				this.handleGripLeftAnimator.Pause();
			}
			if (instant)
			{
				// Ratio 1 is the on position and 0 the off position.
				this.handleGripLeftAnimator.ResetAtRatio(this.toggle.State ? 1 : 0, true);
			}
			else
			{
				// Plays reversed when off, so the handle moves back toward the ratio-0 end.
				this.handleGripLeftAnimator.IsReversed = !this.toggle.State;
				this.handleGripLeftAnimator.Play();
			}
		}

		#endregion
	}
}
