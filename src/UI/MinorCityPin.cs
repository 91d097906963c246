/*
 * Draws the map pin for a minor city, showing its name, an optional docket holding detail
 * capsules, and a category picto with a fixed tooltip. Load and Unload pair the tooltip binding
 * and the capsules' resize subscription, and Unload undoes them in reverse order. Refresh reads
 * the pins config flags and the settlement data by index. Whenever the capsules change size, the
 * title's minimum auto width follows the capsules' width.
 */
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class MinorCityPin : AbstractSettlementPin
    {
        #region Inspector

        [Header("Minor City")]
        [SerializeField]
        private UIShowable docketShowable;
        [SerializeField]
        private UILabel title;
        [SerializeField]
        private UITooltip pinCategoryPictoTooltip;
        [SerializeField]
        private SettlementPin_DetailCapsules detailCapsules;

        #endregion

        #region Life

        protected override void Load()
        {
            // The tooltip and capsules are loaded before base.Load, so they are ready when the
            // tooltip is bound and the event is subscribed below.
            pinCategoryPictoTooltip.LoadIfNecessary();
            detailCapsules.LoadIfNecessary();
            base.Load();

            pinCategoryPictoTooltip.Bind(TooltipUtils.TitleAndDescription, pinCategoryPictoTooltipTarget);
            detailCapsules.PositionOrSizeChange += this.DetailCapsules_PositionOrSizeChange;
        }

        protected override void Unload()
        {
            // The subscription is removed before base.Unload, mirroring Load.
            detailCapsules.PositionOrSizeChange -= this.DetailCapsules_PositionOrSizeChange;
            pinCategoryPictoTooltip.Unbind();
            base.Unload();
        }

        protected override void Refresh()
        {
            base.Refresh();

            int settlementIndex = this.SettlementIndex;
            // A negative index leaves every field as it was.
            if (settlementIndex >= 0)
            {
                MinorCityPinsConfig.Flags configFlags = this.PinsSubset.GetPinsConfig<MinorCityPinsConfig>().ConfigFlags;
                ref var settlementInfo = ref this.PinsSubset.GetData(settlementIndex);

                title.Text = settlementInfo.EntityName.ToString();

                bool docketShown = (configFlags & MinorCityPinsConfig.Flags.ShowDocket) != 0;
                docketShowable.UpdateVisibility(docketShown);
                // Capsules are refreshed only when both ShowDocket and ShowDetailCapsules are set;
                // RefreshVisibility returns the second test.
                if (docketShown)
                {
                    if (detailCapsules.RefreshVisibility(configFlags))
                        detailCapsules.Refresh(ref settlementInfo);
                }
            }
        }

        #endregion

        #region Callbacks

        private void DetailCapsules_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
        {
            // Position-only moves are ignored. For example, capsules 120 wide make the title at
            // least 120 wide.
            if (sizeChanged)
                this.title.AutoAdjustWidthMin = detailCapsules.UITransform.Width;
        }

        #endregion

        #region Internals

        /// <summary>
        /// Fixed localization keys, bound once in Load.
        /// </summary>
        private TitleAndDescription pinCategoryPictoTooltipTarget = new TitleAndDescription("%MinorCityPinTitle", "%MinorCityPinDescription");

        #endregion
    }
}
