/*
 * Toggle form of the army action item. It shows the action's pictogram and relays each toggle
 * switch to the tutorial controller and then to Switch subscribers with the new state. The
 * toggle's transform is the interactable used for interactivity and stamp tagging.
 */
using System;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using UnityEngine;
using Cyrotor.UI.Tooltips;
using Cyrotor.Mercury.Presentation;
using Utils = Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
    public class ArmyActionItem_Toggle : ArmyActionItem
    {
        #region Events

        public event Action<bool> Switch;

        #endregion

        #region Fields

        /// <summary>
        /// Inspector reference used by Load, SetState and InteractableTransform without null
        /// checks.
        /// </summary>
        [Header("Toggle")]
        [SerializeField]
        private UIToggle toggle = null;
        [SerializeField]
        private UIAbstractImage icon = null;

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
        /// Sets the pictogram-sized icon once the base bind has resolved UIMapper, falling back to
        /// None.
        /// </summary>
        public override void Bind(ArmyActionType armyActionType, UITooltipClassDefinition tooltipClass, ActionItemTooltipAutoFill tooltipAutofillProfile = ActionItemTooltipAutoFill.All, Interop.ArmyActionFailureFlags ignoredFailureFlags = default, Interop.ArmyActionFailureFlags hidingFailureFlags = default)
        {
            // Base
            base.Bind(armyActionType, tooltipClass, tooltipAutofillProfile, ignoredFailureFlags, hidingFailureFlags);

            // Setup icon
            this.icon.Texture = UIMapper?.GetImage(Helpers.DataUtils.ImageSize.Picto) ?? UITexture.None;
        }

        /// <summary>
        /// Writes the toggle state directly; whether this raises the toggle's own Switch event
        /// depends on UIToggle.
        /// </summary>
        public void SetState(bool value)
        {
            this.toggle.State = value;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The toggle is loaded ahead of base.Load so InteractableTransform is usable during base
        /// loading; the handler is attached afterwards and detached first in Unload.
        /// </summary>
        protected override void Load()
        {
            this.toggle.LoadIfNecessary();

            base.Load();

            toggle.Switch += Toggle_Switch;
        }

        protected override void Unload()
        {
            toggle.Switch -= Toggle_Switch;

            base.Unload();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The tutorial is notified with this item's stamp, then subscribers receive the new state.
        /// </summary>
        private void Toggle_Switch(IUIToggle obj, bool state)
        {
            Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.Stamp);
            Switch?.Invoke(state);
        }

        #endregion
    }
}
