/*
 * Drives one tab button on the diplomatic screen. Bind attaches a screen mode and a switch
 * callback. Refresh recomputes the label, tooltip, interactivity and notification blip from the
 * panel's failure flags. The toggle's Switch event sends the bound mode back to the callback. The
 * bound mode and callback are the only per-tab state: Bind sets them and Unbind clears them. Load
 * subscribes the switch handler and Unload removes it.
 */
using Cyrotor.Extensions;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using UnityEngine;
using Cyrotor.Mercury.UI.Helpers;
using static Cyrotor.Mercury.Presentation.Presentation;
using System;

namespace Cyrotor.Mercury.UI
{
    public class DiplomaticScreen_TabItem : UIComponent
    {
        // Properties
        public DiplomaticNotificationBlip Blip => this.notificationBlip;

        // Methods
        public void Bind(DiplomaticScreenMode mode, Action<DiplomaticScreenMode> callback)
        {
            UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(mode);
            // Falls back to the enum name when no mapper exists, so the tab always shows some
            // title.
            this.label.Text = ((object)enumUIMapper != null ? enumUIMapper.Title : null) ?? mode.ToString();
            // Bind sets the mapper's Description as it is; Refresh later replaces it with the
            // localized tooltip, which may also list failures.
            this.tooltip.Message = ((object)enumUIMapper != null ? enumUIMapper.Description : null) ?? Utils.TextUtils.ErrorText("Missing UIMapper");
            this.currentMode = mode;
            this.onSwitch = callback;
        }

        public void Unbind()
        {
            // After this, a toggle switch still reaches Toggle_Switch, but no callback runs
            // because onSwitch is null.
            this.onSwitch = null;
            this.currentMode = DiplomaticScreenMode.None;
        }

        public void Refresh(IDiplomaticPanel panel, ref DiplomaticRelationSummaryInfo relationSummary, bool instant)
        {
            // With no panel, long.MinValue is cast to the flags. That is a nonzero value, so the
            // tab becomes non-interactive and its tooltip carries failure text.
            this.Refresh(this.currentMode, (UIFailureFlags)((panel != null) ? (long)panel.ComputeTabsFailures(ref relationSummary) : long.MinValue), relationSummary.OtherEmpireIndex, instant);
        }

        public void Refresh(IDiplomaticPanel panel, ref DiplomaticRelationSummaryInfo relationSummary, bool instant, DiplomaticScreenMode overrideMode)
        {
            // overrideMode drives only the label, tooltip and failure check. currentMode keeps its
            // bound value and is still what the blip lookup and the switch callback use.
            this.Refresh(overrideMode, (UIFailureFlags)((panel != null) ? (long)panel.ComputeTabsFailures(ref relationSummary) : long.MinValue), relationSummary.OtherEmpireIndex, instant);
        }

        public void SetState(bool state)
        {
            this.toggle.State = state;
        }

        protected override void Load()
        {
            // The toggle is loaded first, then the base component, and only then is the switch
            // handler attached.
            this.toggle.LoadIfNecessary();
            base.Load();
            this.toggle.Switch += new Action<IUIToggle, bool>(this.Toggle_Switch);
        }

        protected override void Unload()
        {
            // A new delegate over the same instance and method compares equal to the one added in
            // Load, so this unsubscribes it.
            this.toggle.Switch -= new Action<IUIToggle, bool>(this.Toggle_Switch);
            base.Unload();
        }

        private static string GenerateTooltip(DiplomaticScreenMode mode, UIFailureFlags failures)
        {
            UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(mode);
            // The builder is shared, so it is cleared before use and its content is copied out by
            // ToString before returning.
            Utils.GameUtils.StringBuilder.Clear();
            Utils.GameUtils.StringBuilder.Append((enumUIMapper != null) ? Utils.TextUtils.Localize(enumUIMapper.Description, false) : Utils.TextUtils.ErrorText(Utils.TextUtils.ErrorText("Missing UIMapper")));
            if (failures != UIFailureFlags.None)
            {
                // Puts the failure list on its own lines below the mode description.
                Utils.GameUtils.StringBuilder.AppendLine();
                Utils.GameUtils.StringBuilder.AppendInNewLine(FailureUtils.GenerateFailures(failures).Translate(true), "\n");
            }
            return Utils.GameUtils.StringBuilder.ToString();
        }

        private void Refresh(DiplomaticScreenMode mode, UIFailureFlags failures, int otherEmpireIndex, bool instant)
        {
            UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(mode);
            this.label.Text = ((object)enumUIMapper != null ? enumUIMapper.Title : null) ?? mode.ToString();
            this.tooltip.Message = DiplomaticScreen_TabItem.GenerateTooltip(mode, failures);
            // Any failure flag disables the tab; only an empty flag set keeps it clickable.
            bool isInteractive = failures == UIFailureFlags.None;
            base.UITransform.InteractiveSelf = isInteractive;
            // The blip is refreshed only when the tab is interactive globally; otherwise it is
            // hidden with the same instant setting.
            if (base.UITransform.InteractiveGlobally)
            {
                IDiplomaticNotificationsController notificationsController = WindowsUtils.DiplomaticNotificationsController;
                // The lookup uses the bound currentMode, not the mode argument. Without a
                // notifications controller, None is passed and the blip shows no notification.
                this.notificationBlip.Refresh((notificationsController != null) ? notificationsController.GetNotificationType(this.currentMode, otherEmpireIndex) : DiplomaticNotificationType.None, instant);
                return;
            }
            this.notificationBlip.Hide(instant);
        }

        private void Toggle_Switch(IUIToggle source, bool state)
        {
            // Runs on every switch, on or off. The tutorial controller is told of the interaction
            // before the callback and forced to update after it, so it acts on the state the
            // callback leaves.
            PresentationTutorialController.OnUIComponentInteraction(ref this.Stamp);
            Action<DiplomaticScreenMode> action = this.onSwitch;
            if (action != null)
            {
                action(this.currentMode);
            }
            PresentationTutorialController.ForceUpdate();
        }

        // Fields
        [SerializeField]
        private UILabel label;
        [SerializeField]
        private UIToggle toggle;
        [SerializeField]
        private UITooltip tooltip;
        [SerializeField]
        private DiplomaticNotificationBlip notificationBlip;
        /// <summary>
        /// None until Bind runs, and reset to None by Unbind.
        /// </summary>
        private DiplomaticScreenMode currentMode = DiplomaticScreenMode.None;
        private Action<DiplomaticScreenMode> onSwitch;
    }
}
