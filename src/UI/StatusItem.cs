/*
 * Chip naming one status category of an entity. It shows a duration-warning blip when GameUtils
 * reports one and switches to an inactive style when every status in the category has timed out.
 * ComputeWantedWidth measures the width the chip needs before layout. PostLoad must run before
 * use, because it binds the tooltip and caches the animation item that gives the blip's width;
 * PreUnload undoes both. Bind resolves the category and fills title and tooltip, and Refresh
 * updates only the blip and the style.
 */
using System;
using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Windows;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.UI.Interactables;
using Utils = Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
    public class StatusItem : UIShowable
    {
        #region Fields

        /// <summary>
        /// Tooltip content refreshed by Bind and cleared by Unbind; bound to the tooltip once in
        /// PostLoad.
        /// </summary>
        [System.NonSerialized]
        private StatusCategoryTooltipTarget tooltipTarget = new StatusCategoryTooltipTarget();

        [UnityEngine.SerializeField]
        private UITable1D layout = null;

        [UnityEngine.SerializeField]
        private UILabel title = null;

        [UnityEngine.SerializeField]
        private UITooltip tooltip = null;

        [UnityEngine.SerializeField]
        private UIShowable durationWarningShowable = null;

        /// <summary>
        /// Style tag set rebuilt on every Refresh; reloaded in Load and released in Unload.
        /// </summary>
        [UnityEngine.SerializeField]
        private StyleAdditionalTagListeners styleTagsListeners;

        private StatusCategory currentStatusCategory = null;

        /// <summary>
        /// Width animation of the warning blip; its Max is the blip's full width used in width
        /// computation.
        /// </summary>
        [System.NonSerialized]
        private IUIAnimationItem<float> warningAnimationWidthItem = null;

        #endregion

        /// <summary>
        /// A hidden chip is shown instantly so the title's text width can be measured, then hidden
        /// again. The title keeps the new text afterwards. Width is 2*margin + title width, plus
        /// spacing and blip width when a warning blip is present. For example, margin 4, text 60,
        /// spacing 2 and blip 16 give 86.
        /// </summary>
        public float ComputeWantedWidth(ref EntityStatusSummary.StatusCategoryInfo statusCategoryInfo)
        {
            float computedWidth = 0f;

            // Prefetch data
            StatusCategory statusCategory = Utils.GameUtils.GetStatusCategory(statusCategoryInfo.CategoryName);

            // Prepare data
            bool needToResetVisibiltiy = !this.Shown;
            if (needToResetVisibiltiy)
            {
                this.Show(true);
            }

            // Populate data
            UIMapper uiMapper = Utils.DataUtils.GetUIMapper(statusCategory.Name);
            this.title.Text = uiMapper?.Title ?? Utils.TextUtils.ErrorText("Missing UIMapper");

            // Compute width with data
            if (Utils.GameUtils.Status.HasWarningBlip(ref statusCategoryInfo))
            {
                computedWidth = layout.Margin * 2f + this.title.TextWidthWithMargins + layout.Spacing + this.warningAnimationWidthItem.Max;
            }
            else
            {
                computedWidth = layout.Margin * 2f + this.title.TextWidthWithMargins;
            }

            // Reset visibility
            if (needToResetVisibiltiy)
            {
                this.Hide(true);
            }

            return computedWidth;
        }

        /// <summary>
        /// Only valid after Bind, since the bound category is null before then and after Unbind.
        /// </summary>
        public bool IsBoundTo(StaticString statusCategoryName)
        {
            return this.currentStatusCategory.Name == statusCategoryName;
        }

        /// <summary>
        /// Must run before ComputeWantedWidth, which reads the cached width item when a blip is
        /// present.
        /// </summary>
        public void PostLoad(UITransform tooltipAnchor, UITooltipAnchorMode tooltipAnchorMode)
        {
            this.tooltip.Bind(Helpers.TooltipUtils.StatusCategory, this.tooltipTarget, this.tooltipTarget);
            this.tooltip.Anchor = tooltipAnchor;
            this.tooltip.AnchorMode = tooltipAnchorMode;

            this.warningAnimationWidthItem = this.durationWarningShowable.ShowAnimator.FindItem<float>(ItemIdentifiers.Width);
        }

        public void PreUnload()
        {
            this.tooltip.Unbind(true);
            this.tooltip.Anchor = null;
            this.tooltip.AnchorMode = default;

            this.warningAnimationWidthItem = null;
        }

        /// <summary>
        /// The category is resolved by name; the title falls back to an error text when no UIMapper
        /// exists. Refresh runs instantly so a newly bound chip shows its state without animation.
        /// </summary>
        public void Bind(SimulationEntityGUID entityGUID, ref EntityStatusSummary.StatusCategoryInfo statusCategoryInfo)
        {
            currentStatusCategory = Utils.GameUtils.GetStatusCategory(statusCategoryInfo.CategoryName);

            // Refresh UI
            UIMapper uiMapper = Utils.DataUtils.GetUIMapper(currentStatusCategory.Name);
            this.title.Text = uiMapper?.Title ?? Utils.TextUtils.ErrorText("Missing UIMapper");

            // Setup tooltip
            tooltipTarget.Refresh(ref statusCategoryInfo, entityGUID);

            // Refresh
            Refresh(ref statusCategoryInfo, true);
        }

        public void Unbind()
        {
            tooltipTarget.Clear();
            title.Text = string.Empty;
            currentStatusCategory = null;
        }

        /// <summary>
        /// Tags are cleared and rebuilt each call, so Inactive disappears once any status is no
        /// longer timed out. They are applied once at the end.
        /// </summary>
        public void Refresh(ref EntityStatusSummary.StatusCategoryInfo statusCategoryInfo, bool instant = false)
        {
            bool hasWarningBlip = Utils.GameUtils.Status.HasWarningBlip(ref statusCategoryInfo);

            // Update requested states
            this.durationWarningShowable.UpdateVisibility(hasWarningBlip, instant);

            this.styleTagsListeners.ClearTags(false, false);

            // Adjust text color from state
            if (statusCategoryInfo.AllStatusAreTimedOut)
            {
                this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Inactive, false, false);
            }

            this.styleTagsListeners.ApplyTags(instant);
        }

        protected override void Load()
        {
            base.Load();

            this.styleTagsListeners.Reload();
        }

        protected override void Unload()
        {
            this.styleTagsListeners.Unload();

            base.Unload();
        }

        /// <summary>
        /// The blip is hidden instantly once the chip is hidden, so it starts hidden on the next
        /// show.
        /// </summary>
        protected override void OnEndHide(bool instant)
        {
            this.durationWarningShowable.Hide(true);

            base.OnEndHide(instant);
        }
    }
}
