/*
 * A unit list item driven by a toggle. Load loads the toggle before the base item and subscribes
 * to its switch and double-click events, and Unload removes both before the base unload. A switch
 * first notifies the tutorial controller and then raises Switch with the new state. Double clicks
 * are forwarded as DoubleLeftClick without notifying the tutorial.
 */
namespace Cyrotor.Mercury.UI
{
    using System;
    using Cyrotor.UI.Interactables;
    using Cyrotor.Mercury.Data.Simulation;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Presentation;

    public class UnitItem_Toggle : UnitItem2
    {
        // EVENTS -----------------------------------------------------------------
        public event Action<UnitItem_Toggle, bool> Switch;
        public event Action<UnitItem_Toggle, bool> DoubleLeftClick;
        // FIELDS -----------------------------------------------------------------
        [UnityEngine.Header("Toggle")]
        [UnityEngine.SerializeField] private UIToggle toggle;
        // PUBLIC METHODS ---------------------------------------------------------
        public void SetInteractive(bool value)
        {
            UITransform.InteractiveSelf = value;
        }
        public void SetState(bool value)
        {
            // Sets the toggle's own state, while SetInteractive changes whether the whole item
            // accepts input.
            toggle.State = value;
        }
        // PROTECTED METHODS ------------------------------------------------------
        protected override void Load()
        {
            // Load Buttons
            toggle.LoadIfNecessary();
            base.Load();
            toggle.Switch += Toggle_Switch;
            toggle.DoubleLeftClick += Toggle_DoubleLeftClick;
        }
        protected override void Unload()
        {
            // Unbind events
            toggle.Switch -= Toggle_Switch;
            toggle.DoubleLeftClick -= Toggle_DoubleLeftClick;
            base.Unload();
        }
        // EVENTS HANDLERS ------------------------------------------------------
        private void Toggle_Switch(IUIToggle toggle, bool state)
        {
            // The stamp is reported only when it is loaded, but ForceUpdate runs on every switch
            // before subscribers see the new state.
            if (Stamp.IsLoaded)
            {
                Presentation.PresentationTutorialController.OnUIComponentInteraction(ref Stamp);
            }
            Presentation.PresentationTutorialController.ForceUpdate();
            Switch?.Invoke(this, state);
        }
        private void Toggle_DoubleLeftClick(IUIToggle toggle, bool state)
        {
            DoubleLeftClick?.Invoke(this, state);
        }
    }
}
