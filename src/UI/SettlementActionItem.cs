/*
 * Base for settlement action buttons and toggles: it keeps the bound action type, owns the tooltip
 * target, and manages the tutorial tags on the Stamp. Bind stores the type before the generic
 * binding, and Unbind resets it to None afterwards.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI.Tooltips;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// Shared property for settlement action
    /// </summary>
    public class SettlementActionItem : ActionItem
    {
        /// <summary>
        /// One tooltip target per item, created with the instance and excluded from Unity
        /// serialization.
        /// </summary>
        [System.NonSerialized]
        public readonly SettlementActionTooltipTarget TooltipTarget = new SettlementActionTooltipTarget();

        /// <summary>
        /// Type of the settlement action
        /// </summary>
        public SettlementActionType ActionType { get { return this.actionType; } }

        /// <inheritdoc />
        protected override TitleAndDescription BaseTooltipTarget => this.TooltipTarget;

        /// <summary>
        /// None means unbound; it stays that way until Bind and is set back to None by Unbind.
        /// </summary>
        private SettlementActionType actionType = SettlementActionType.None;

        /// <inheritdoc />
        public virtual void Bind(SettlementActionType settlementActionType, UITooltipClassDefinition tooltipClass, FailureFlags hidingFailureFlags, ActionItemTooltipAutoFill tooltipAutoFill = ActionItemTooltipAutoFill.All)
        {
            this.actionType = settlementActionType;

            var uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(settlementActionType);
            // The failure flags are passed to the generic binding as a raw ulong mask.
            Bind(settlementActionType.ToString(), uiMapper, tooltipClass, tooltipAutoFill, hidingFailureFlags: (ulong)hidingFailureFlags);
            // Tags are added only if the Stamp is already loaded, so items bound before loading
            // get no tutorial tag.
            if(Stamp.IsLoaded)
            {
                Stamp.ClearTags();
                Stamp.AddTag(TutorialHelper.GetSettlementActionStaticString(settlementActionType));
            }
        }

        /// <inheritdoc />
        public override void Unbind()
        {
            if(Stamp.IsLoaded)
            {
                Stamp.ClearTags();
            }
            base.Unbind();
            // The type is reset after base.Unbind, so the base teardown still runs while the old
            // type is set.
            this.actionType = SettlementActionType.None;
        }
    }
}
