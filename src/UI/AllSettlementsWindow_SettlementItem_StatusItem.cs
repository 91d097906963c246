/*
 * Shows one status category of a settlement as a labelled chip with a tooltip and a warning blip,
 * or, in summary form, a count of further categories with a tooltip that lists them. Bind fills
 * the label and tooltip for a single category. Refresh then records the category's index and
 * warning state, and Unbind hides the chip and resets that index. BindSummary and
 * BindSummaryTooltip both walk the same slice of the category array and skip hidden entries.
 */
using UnityEngine;
using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
    public class AllSettlementsWindow_SettlementItem_StatusItem : UIComponent
    {
        // Fields
        [SerializeField]
        private UILabel label;
        [SerializeField]
        private UITooltip tooltip;
        [SerializeField]
        private UITransform warningBlip;

        /// <summary>
        /// Created once per item and reused: Bind refreshes it in place and passes it to the
        /// tooltip as both of its last two arguments.
        /// </summary>
        private StatusCategoryTooltipTarget tooltipTarget = new StatusCategoryTooltipTarget();

        /// <summary>
        /// -1 means no category index is recorded; only Refresh stores a real index, and Unbind
        /// puts -1 back.
        /// </summary>
        private int statusCategoryIndex = -1;


        // Properties
        public StaticString StatusCategoryName
        {
            get
            {
                return this.tooltipTarget.StatusCategoryName;
            }
        }
        public float TextWidthWithMargin
        {
            get
            {
                return this.label.TextWidthWithMargins;
            }
        }
        public int StatusCategoryIndex
        {
            get
            {
                return this.statusCategoryIndex;
            }
        }


        // Methods
        public void Bind(ref EntityStatusSummary.StatusCategoryInfo statusCategoryInfo, Simulation.SimulationEntityGUID settlementGuid)
        {
            // The tooltip target is refreshed before the tooltip is bound, so the tooltip receives
            // the new category data; Bind leaves statusCategoryIndex and the warning blip to
            // Refresh.
            this.label.Text = Utils.DataUtils.GetLocalizedTitle(statusCategoryInfo.CategoryName);
            this.tooltipTarget.Refresh(ref statusCategoryInfo, settlementGuid);
            this.tooltip.Bind(Helpers.TooltipUtils.StatusCategory, this.tooltipTarget, this.tooltipTarget);
            this.UITransform.VisibleSelf = true;
        }

        public void BindSummary(EntityStatusSummary.StatusCategoryInfo[] statusCategoryInfo, int length, int startingIndex)
        {
            // Counts the non-hidden entries in [startingIndex, length); e.g. with startingIndex 2,
            // length 5 and entry 3 hidden, entries 2 and 4 are counted and the label shows 2.
            int visibleCategoryCount = CountVisibleCategories(statusCategoryInfo, length, startingIndex);
            this.label.Text = Utils.FormatUtils.FormatAmount(visibleCategoryCount, true);
            this.UITransform.VisibleSelf = true;
        }

        private static int CountVisibleCategories(EntityStatusSummary.StatusCategoryInfo[] statusCategoryInfo, int length, int startingIndex)
        {
            int visibleCategoryCount = 0;
            // length is an exclusive end index into the array, not a count from startingIndex; it
            // must not exceed the array length, and a startingIndex at or past length yields 0.
            for (int i = startingIndex; i < length; i++)
            {
                if (!statusCategoryInfo[i].Hidden)
                {
                    visibleCategoryCount++;
                }
            }
            return visibleCategoryCount;
        }

        public void BindSummaryTooltip(EntityStatusSummary.StatusCategoryInfo[] statusCategoryInfo, int length, int startingIndex)
        {
            // This count skips hidden categories, so the header matches the bulleted
            // list and the number BindSummary shows.
            int visibleCategoryCount = CountVisibleCategories(statusCategoryInfo, length, startingIndex);
            // The builder is cleared first so text left by earlier uses does not end up in this
            // message.
            Utils.GameUtils.StringBuilder.Clear();
            Utils.GameUtils.StringBuilder.Append($"{visibleCategoryCount} extra statuses:");
            for (int i = startingIndex; i < length; i++)
            {
                if (!statusCategoryInfo[i].Hidden)
                {
                    // Each visible category starts on a new line after the header, so the message
                    // has no trailing line break.
                    Utils.GameUtils.StringBuilder.AppendLine();
                    Utils.GameUtils.StringBuilder.Append("[BulletPoint] ");
                    Utils.GameUtils.StringBuilder.Append(Utils.DataUtils.GetLocalizedTitle(statusCategoryInfo[i].CategoryName));
                }
            }
            this.tooltip.Message = Utils.GameUtils.StringBuilder.ToString();
        }

        public void Unbind()
        {
            // Hides the chip and forgets the index before releasing the tooltip binding.
            base.UITransform.VisibleSelf = false;
            this.statusCategoryIndex = -1;
            this.tooltip.Unbind(false);
        }

        public void Refresh(ref EntityStatusSummary.StatusCategoryInfo statusCategoryInfo, int statusCategoryIndex)
        {
            this.statusCategoryIndex = statusCategoryIndex;
            // The blip shows only when the status helper reports a warning for this category.
            this.warningBlip.VisibleSelf = Utils.GameUtils.Status.HasWarningBlip(ref statusCategoryInfo);
        }
    }
}
