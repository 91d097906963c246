/*
 * A single row in the religion repartition list. Bind attaches the row to a religion index and to
 * its tooltip. Refresh fills the picto, colour, gauge and percentage from the religion snapshot.
 * Unbind hides the row and resets the index to -1 before the row goes back to the pool.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class ControlBannerReligionPopup_FollowersRepartitionItem : UIComponent, ITitleProvider, IReligionIndexProvider
    {
        [SerializeField]
        UITransform gaugeValueGroup;

        [SerializeField]
        UILabel gaugeLabel;

        [SerializeField]
        UIImage picto;

        [SerializeField]
        UITooltip tooltip;

        [SerializeField]
        StyleAdditionalTagListeners styleTagsListeners;

        public string Title { get; private set; }

        public int ReligionIndex { get; private set; }

        public float Ratio { get; private set; }

        public void Bind(int religionIndex)
        {
            this.ReligionIndex = religionIndex;
            // The row passes itself as both the title source and the religion-index source, since
            // it implements both interfaces.
            this.tooltip?.Bind(TooltipUtils.Religion, this, this);
            this.UITransform.VisibleSelf = true;
        }
        public void Unbind()
        {
            this.UITransform.VisibleSelf = false;
            this.tooltip?.Unbind(true);
            this.ReligionIndex = -1;
        }
        public void Refresh(float ratio)
        {
            // Ratio is kept so that the group can sort rows by it.
            this.Ratio = ratio;
            // Refreshing
            var religionInfo = Snapshots.ReligionSnapshot.PresentationData.ReligionInfo[ReligionIndex];
            Title = religionInfo.Name.ToString();
            picto.Texture = GameUtils.Religion.FindPicto(ReligionIndex);
            this.picto.Color = GameUtils.Religion.FindColor(this.ReligionIndex, EmpireColor.Decoration2);
            // e.g. a ratio of 0.256 fills the gauge to 25.6% and the label shows 26, rounded to
            // the nearest whole number.
            gaugeValueGroup.RightAnchor = gaugeValueGroup.RightAnchor.SetPercent(ratio);
            gaugeLabel.Text = FormatUtils.FormatAmount(ratio * 100f, rounding: Helpers.Rounding.Nearest, maximumDecimalpoints: 0, includeSuffix: true);

            // Tags are cleared first so that a recycled row doesn't keep the Local tag from a
            // previous religion.
            styleTagsListeners.ClearTags(false, false);
            if (ReligionIndex == Snapshots.ReligionSnapshot.PresentationData.Local.ReligionIndex)
            {
                styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Local, true, false);
            }
            styleTagsListeners.ApplyTags(false);
        }
        protected override void Load()
        {
            base.Load();
            this.styleTagsListeners.Reload();
        }
        protected override void Unload()
        {
            // The style listeners are released before base.Unload, the reverse of the order in
            // Load.
            this.styleTagsListeners.Unload();
            base.Unload();
        }
    }
}
