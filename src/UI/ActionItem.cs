/*
 * Base for UI action buttons that show a tooltip and hide or annotate themselves from failure bit
 * masks. Bind fills the tooltip text according to the auto-fill flags, binds the tooltip, and
 * stores two 64-bit masks. Bits in the ignored mask are cleared from incoming failures unless
 * GodMode is on; any raised bit in the hiding mask hides the item. Load collects IActionAppendix
 * components from the children so that Appendix<T> can return one by type. Every failure overload,
 * whether for a generic enum, FailureFlags or AffinityActionFailureFlags, reduces the flags to
 * ulong masks.
 */
using System;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Tooltips;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public abstract class ActionItem : UIComponent
    {
        /// <summary>
        /// Failure bits that are dropped before tooltips are generated, except when GodMode is on.
        /// </summary>
        protected ulong ignoredFailures;
        /// <summary>
        /// Failure bits that hide the item whenever any one of them is raised. GodMode does not
        /// affect this mask.
        /// </summary>
        protected ulong hidingFailures;

        [NonSerialized]
        private IActionAppendix[] appendices;
        [SerializeField]
        private UITooltip tooltip;
        private ActionItemTooltipAutoFill autoFillTooltipProfile = ActionItemTooltipAutoFill.All;

        public UITooltip Tooltip => this.tooltip;
        protected abstract TitleAndDescription BaseTooltipTarget { get; }

        public virtual void Unbind()
        {
            this.BaseTooltipTarget.Clear();
            this.tooltip.Unbind(true);
        }

        /// <summary>
        /// Returns the first appendix of the requested type in the order GetComponentsInChildren
        /// gave them. Returns null when there is none or the item is not loaded.
        /// </summary>
        public TAppendix Appendix<TAppendix>() where TAppendix : class, IActionAppendix
        {
            for (int index = 0, count = this.appendices?.Length ?? 0; index < count; index++)
            {
                if (this.appendices[index] is TAppendix appendix)
                    return appendix;
            }
            return null;
        }

        public void SetFailures<TFailures>(TFailures failures) where TFailures : Enum
        {
            // This overload does not apply the ignored mask; it translates the failures and then
            // tells the tooltip its content changed so it refreshes.
            this.BaseTooltipTarget.Failures = FailureUtils.GenerateFailures(failures).Translate(true);
            this.tooltip.OnContentChanged();
        }

        public void SetFailures(IFailureWorker failures)
        {
            this.BaseTooltipTarget.Failures = failures.Translate(true);
            this.tooltip.OnContentChanged();
        }

        public IFailureWorker<TFailures> GenerateFailures<TFailures>(TFailures failures) where TFailures : Enum
        {
            // Example: failures 0b0110 with ignored 0b0010 become 0b0100 when GodMode is off, and
            // stay 0b0110 when it is on.
            var mask = Convert.ToUInt64(failures);
            if (!GodMode.Enabled)
                mask &= ~this.ignoredFailures;
            return FailureUtils.GenerateFailures((TFailures)Enum.ToObject(typeof(TFailures), mask));
        }

        public bool UpdateVisibility<TFailures>(TFailures failureFlags) where TFailures : Enum
        {
            // Visible only when no hiding bit is raised. For example, flags 0b0101 with hiding
            // 0b0100 give 0b0100, which is not zero, so the item is hidden.
            var value = (Convert.ToUInt64(failureFlags) & this.hidingFailures) == 0;
            this.UITransform.VisibleSelf = value;
            return value;
        }

        public IFailureWorker<FailureFlags> GenerateFailures(FailureFlags failures, ref ActionUnlockInfo actionUnlockInfo)
        {
            // God mode
            if (!GodMode.Enabled)
                failures &= ~(FailureFlags)this.ignoredFailures;

            IFailureWorker<FailureFlags> workers = FailureUtils.GenerateFailures(failures);

            // Add locked failure parameter
            if ((failures & FailureFlags.Locked) != 0)
                workers.AppendParam(FailureFlags.Locked, UnlockUtils.Actions.Localize(ref actionUnlockInfo));

            return workers;
        }

        public bool UpdateVisibility(FailureFlags failures, ref ActionUnlockInfo actionUnlockInfo)
        {
            // We always hide the button when one of our hiding flag is raised
            var value = (failures & (FailureFlags)this.hidingFailures) == 0;
            // Once no hiding bit is raised, a raised Locked flag that is not ignored defers the
            // decision to ShouldShowLockedAction. This check reads the ignored mask regardless of
            // GodMode.
            if (value)
            {
                // When god mode is desactivated and we have "Locked" failure, check ActionUnlockInfo
                var ignoreLocked = (this.ignoredFailures & (ulong)FailureFlags.Locked) != 0;
                var hasLocked = (failures & FailureFlags.Locked) != 0;
                if (!ignoreLocked && hasLocked)
                    value = UnlockUtils.Actions.ShouldShowLockedAction(ref actionUnlockInfo);
            }

            this.UITransform.VisibleSelf = value;
            return value;
        }

        public IFailureWorker<AffinityActionFailureFlags> GenerateFailures(AffinityActionFailureFlags failures)
        {
            if (!GodMode.Enabled)
                failures &= ~(AffinityActionFailureFlags)this.ignoredFailures;
            return FailureUtils.GenerateFailures(failures);
        }

        public bool UpdateVisibility(AffinityActionFailureFlags failureFlags)
        {
            // Same hiding test as the generic overload, applied to AffinityActionFailureFlags.
            var value = ((ulong)failureFlags & this.hidingFailures) == 0;
            this.UITransform.VisibleSelf = value;

            return value;
        }

        protected void Bind(string name, UIMapper uiMapper, UITooltipClassDefinition tooltipClass, ActionItemTooltipAutoFill autoFillTooltipProfile, ulong ignoredFailureFlags = 0UL, ulong hidingFailureFlags = 0UL)
        {
            // Loading first means the appendices and the tooltip exist before they are bound.
            this.LoadIfNecessary();
            // Uses the autoFillTooltipProfile parameter requested by the caller.
            this.BindTooltip(name, uiMapper, autoFillTooltipProfile);
            this.tooltip.Bind(tooltipClass, this.BaseTooltipTarget, this);
            // Both masks default to 0, so by default nothing is ignored and nothing hides the
            // item.
            this.ignoredFailures = ignoredFailureFlags;
            this.hidingFailures = hidingFailureFlags;
        }

        protected virtual void BindTooltip(string name, UIMapper uiMapper, ActionItemTooltipAutoFill autoFillProfile)
        {
            if ((autoFillProfile & ActionItemTooltipAutoFill.Title) != 0)
                this.BaseTooltipTarget.Title = uiMapper?.Title ?? Utils.TextUtils.ErrorText(name);
            if ((autoFillProfile & ActionItemTooltipAutoFill.Description) != 0)
                this.BaseTooltipTarget.Description = uiMapper?.Description ?? Utils.TextUtils.ErrorText("Missing UIMapper");
            if ((autoFillProfile & ActionItemTooltipAutoFill.DebugInfo) != 0)
                this.BaseTooltipTarget.DebugInfo = name;
        }

        protected override void Load()
        {
            // Appendices are loaded before base.Load so they are ready when the item's own load
            // runs.
            this.appendices = this.GetComponentsInChildren<IActionAppendix>();

            for (int index = 0, count = this.appendices?.Length ?? 0; index < count; index++)
            {
                this.appendices[index].LoadIfNecessary();
            }

            base.Load();
        }

        protected override void Unload()
        {
            base.Unload();

            // After Unload, Appendix<T> returns null until the item is loaded again.
            this.appendices = null;
        }
    }
}
