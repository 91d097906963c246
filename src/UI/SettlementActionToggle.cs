using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Tooltips;
using System;
using Cyrotor.UI.Impl;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// Implementation of ActionItem designed for action toggle.
    /// </summary>
    public class SettlementActionToggle : SettlementActionItem
    {
        /// <summary>
        /// The action picto.
        /// </summary>
        [UnityEngine.SerializeField]
        private UIAbstractImage picto;

        /// <summary>
        /// The toggle to switch on the action.
        /// </summary>
        [UnityEngine.SerializeField]
        private UIToggle toggle;

        /// <summary>
        /// Raised when the action item is switch on.
        /// </summary>
        public event Action<SettlementActionType> SwitchOn;

        /// <summary>
        /// Gets or sets value indicating whether the toggle is switch on.
        /// </summary>
        public bool State
        {
            get { return this.toggle.State; }
            set { this.toggle.State = value; }
        }

        /// <inheritdoc />
        protected override TitleAndDescription BaseTooltipTarget => this.TooltipTarget;

        /// <inheritdoc />
        public override void Bind(SettlementActionType settlementActionType, UITooltipClassDefinition tooltipClass, FailureFlags hidingFailureFlags, ActionItemTooltipAutoFill tooltipAutoFill = ActionItemTooltipAutoFill.All)
        {
            base.Bind(settlementActionType, tooltipClass, hidingFailureFlags, tooltipAutoFill);

            var uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(settlementActionType);
            // The picto falls back to UITexture.None when the action has no UI mapper.
            this.picto.Texture = uiMapper?.GetImage(Helpers.DataUtils.ImageSize.Picto) ?? UITexture.None;
        }

        /// <inheritdoc />
        public override void Unbind()
        {
            if (this.Stamp.IsLoaded)
            {
                this.Stamp.ClearTags();
            }
            base.Unbind();
        }

        /// <summary>
        /// Sets the button state according to given value and to whether UI is locked or not.
        /// </summary>
        /// <param name="value"></param>
        public void SetInteractive(bool value)
        {
            // The toggle is never interactive while the UI is locked at end of turn, whatever the
            // caller asks.
            value &= !Mercury.Presentation.Presentation.PresentationUIController.IsUILockedByEndTurn;
            this.toggle.UITransform.InteractiveSelf = value;
        }

        /// <inheritdoc />
        protected override void Load()
        {
            // The toggle is loaded first so its Switch event exists before the handler is
            // attached.
            this.toggle.LoadIfNecessary();
            base.Load();

            this.toggle.Switch += this.Toggle_Switch;
        }

        /// <inheritdoc />
        protected override void Unload()
        {
            // Detached before the base unload, in the reverse order of Load.
            this.toggle.Switch -= this.Toggle_Switch;
            base.Unload();
        }

        /// <inheritdoc />
        protected override void BindTooltip(string name, Cyrotor.UI.UIMapper uiMapper, ActionItemTooltipAutoFill autoFillProfile)
        {
            base.BindTooltip(name, uiMapper, autoFillProfile);
            TooltipTarget.Image = uiMapper?.GetImage(Helpers.DataUtils.ImageSize.Tooltip) ?? UITexture.None;
        }

        private void Toggle_Switch(IUIToggle source, bool state)
        {
            // Only switching on sends an action; Refresh makes an active toggle non-interactive so
            // the user cannot turn it off.
            if (state)
            {
                SwitchOn?.Invoke(ActionType);
                Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.Stamp);
            }
            else
            {
                // Reached when something switches the toggle off; it is logged and no order is
                // sent.
                Diagnostics.LogError("You should not be able to switch " + source.GetUITransform().gameObject.name + " off");
            }
        }
    }
}
