/*
 * A clickable button variant of a settlement action item. Bind sets the shared action data through
 * the base class, then sets the title label from the action's UI mapper. Load wires the button's
 * click and hover events, which are re-raised with the bound action type. A click also reports the
 * interaction to the tutorial controller. Interactivity is always combined with the end-turn UI
 * lock.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Data.Simulation;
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
    /// Implementation of ActionItem designed for action button.
    /// </summary>
    public class SettlementActionButton : SettlementActionItem
    {
        /// <summary>
        /// The press button.
        /// </summary>
        [UnityEngine.SerializeField]
        private UIButton button;

        /// <summary>
        /// Title of the button.
        /// </summary>
        [UnityEngine.SerializeField]
        private UILabel title;

        /// <summary>
        /// Raised when ActionType item is clicked.
        /// </summary>
        public event Action<SettlementActionType> LeftClick;

        /// <summary>
        /// Raised when ActionType item is mouse entered.
        /// </summary>
        public event Action<SettlementActionType> MouseEnter;

        /// <summary>
        /// Raised when ActionType item is mouse left.
        /// </summary>
        public event Action<SettlementActionType> MouseLeave;

        /// <summary>
        /// The Button
        /// </summary>
        public UIButton Button { get { return this.button; } }

        /// <inheritdoc />
        protected override TitleAndDescription BaseTooltipTarget => this.TooltipTarget;
        
        /// <inheritdoc />
        public override void Bind(SettlementActionType settlementActionType, UITooltipClassDefinition tooltipClass, FailureFlags hidingFailureFlags, ActionItemTooltipAutoFill tooltipAutoFill = ActionItemTooltipAutoFill.All)
        {
            // The base Bind runs first so ActionType and the tooltip are set before the title is
            // filled.
            base.Bind(settlementActionType, tooltipClass, hidingFailureFlags, tooltipAutoFill);
            if (this.title != null)
            {
                // The title uses the mapper's short title; with no mapper, an error text built
                // from the enum name is shown instead.
                var uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper<SettlementActionTypeUIMapper>(settlementActionType);
                this.title.Text = uiMapper?.ShortTitle ?? Utils.TextUtils.ErrorText(settlementActionType.ToString());
            }
        }

        /// <inheritdoc />
        public override void Unbind()
        {
            // Tags are cleared only when the Stamp is loaded, matching how Bind adds them.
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
            // The end-turn lock always wins, e.g. value true while the UI is locked gives false.
            value &= !Mercury.Presentation.Presentation.PresentationUIController.IsUILockedByEndTurn;
            this.button.UITransform.InteractiveSelf = value;
        }

        /// <inheritdoc />
        protected override void Load()
        {
            // The button must be loaded before its events are subscribed and before the base load
            // runs.
            this.button.LoadIfNecessary();
            base.Load();

            this.button.LeftClick += this.Button_LeftClick;
            this.button.MouseEnter += this.Button_MouseEnter;
            this.button.MouseLeave += this.Button_MouseLeave;
        }

        /// <inheritdoc />
        protected override void Unload()
        {
            // Unsubscribes the same three handlers added in Load so the button does not keep
            // calling this item after unload.
            this.button.LeftClick -= this.Button_LeftClick;
            this.button.MouseEnter -= this.Button_MouseEnter;
            this.button.MouseLeave -= this.Button_MouseLeave;
            base.Unload();
        }

        /// <inheritdoc />
        protected override void BindTooltip(string name, Cyrotor.UI.UIMapper uiMapper, ActionItemTooltipAutoFill autoFillProfile)
        {
            base.BindTooltip(name, uiMapper, autoFillProfile);
            // The tooltip image falls back to UITexture.None when no mapper was found.
            TooltipTarget.Image = uiMapper?.GetImage(Helpers.DataUtils.ImageSize.Tooltip) ?? UITexture.None;
        }

        private void Button_LeftClick(IUIButton source)
        {
            // Listeners get the action bound at click time, which is SettlementActionType.None
            // after Unbind.
            this.LeftClick?.Invoke(ActionType);

            // The Stamp is passed by ref so the tutorial controller sees the tags set during Bind.
            Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.Stamp);
        }

        private void Button_MouseLeave(IUIControl source, UnityEngine.Vector2 mousePosition)
        {
            this.MouseLeave?.Invoke(ActionType);
        }

        private void Button_MouseEnter(IUIControl source, UnityEngine.Vector2 mousePosition)
        {
            this.MouseEnter?.Invoke(ActionType);
        }
    }
}
