/*
 * Toggle form of the army action item whose handle slides with an animator. Each state change,
 * whether from code through SetState or from the user through the toggle, replays the handle
 * animation toward the new state. When the item is not visible on screen, the handle jumps to its
 * end position instead of animating. No icon is set, since Bind is not overridden.
 */
using System;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.Mercury.Interop;
using UnityEngine;
using Cyrotor.UI.Tooltips;
using Cyrotor.Mercury.Presentation;

namespace Cyrotor.Mercury.UI
{
    public class ArmyActionItem_ToggleWithSlider : ArmyActionItem
    {
        #region Events

        public event Action<bool> Switch;

        #endregion

        #region Fields

        [Header("Toggle")]
        [SerializeField]
        private UIToggle toggle = null;
        /// <summary>
        /// Animator for the handle. Ratio 1 is the on position and 0 the off position, and playing
        /// in reverse moves toward off.
        /// </summary>
        [SerializeField]
        private UIAnimatorComponent handleGripLeftAnimator = null;

        #endregion

        #region Properties

        public UIToggle Toggle
        {
            get
            {
                return this.toggle;
            }
        }

        protected override UITransform InteractableTransform
        {
            get
            {
                return this.toggle.UITransform;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Pass instant to snap the handle rather than animate, for example when restoring state
        /// without user input.
        /// </summary>
        public void SetState(bool state, bool instant = false)
        {
            this.toggle.State = state;

            PlayAnimation(instant);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Both the toggle and the animator must be loaded before PlayAnimation reads their state.
        /// The final instant play snaps the handle to the toggle's initial state.
        /// </summary>
        protected override void Load()
        {
            this.toggle.LoadIfNecessary();
            this.handleGripLeftAnimator.LoadIfNecessary();

            base.Load();

            toggle.Switch += Toggle_Switch;

            PlayAnimation(true);
        }

        protected override void Unload()
        {
            toggle.Switch -= Toggle_Switch;

            base.Unload();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Invisible items always snap, since an unseen animation would only delay the end state.
        /// Any running animation is paused first so a quick second switch restarts from the current
        /// point. The reversed flag picks the direction: on plays forward and off plays backward.
        /// </summary>
        private void PlayAnimation(bool instant = false)
        {
            instant |= !this.UITransform.VisibleGlobally;

            if (this.handleGripLeftAnimator.InProgress)
            {
                this.handleGripLeftAnimator.Pause();
            }

            if (instant)
            {
                this.handleGripLeftAnimator.ResetAtRatio(this.toggle.State ? 1 : 0, urgent: true);
            }
            else
            {
                this.handleGripLeftAnimator.IsReversed = !this.toggle.State;
                this.handleGripLeftAnimator.Play();
            }
        }

        /// <summary>
        /// The tutorial is notified and subscribers are told before the handle animates toward the
        /// new state.
        /// </summary>
        private void Toggle_Switch(IUIToggle switchedToggle, bool state)
        {
            Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.Stamp);
            Switch?.Invoke(state);

            this.PlayAnimation(false);
        }

        #endregion
    }
}
