/*
 * Shows the local empire's progress toward its religion's next tenet tier: a title, the current
 * and target values, a gauge with a blip at its end, and an optional tooltip naming the leading
 * empire. It also adds a style tag when the local empire isn't the religion's leader. Refresh
 * hides the group when the empire has no religion, is defeated, is in reformation, or when the
 * progress can't be computed.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    /// <summary>
    /// Refresh the progress towards the next religion tenet tier level.
    /// </summary>
    public class ControlBannerReligionPopup_NextReligionTenetGroup : UIComponent
    {
        [SerializeField]
        UILabel title;

        [SerializeField]
        UILabel gaugeValue;

        [SerializeField]
        UILabel gaugeThreshold;

        [SerializeField]
        UITransform gauge;

        [SerializeField]
        UITransform gaugeBlip;

        [SerializeField]
        UITooltip tooltip;

        [SerializeField]
        StyleAdditionalTagListeners styleTagsListeners;

        /// <summary>
        /// Refreshes the value, the tooltip, and the tags.
        /// </summary>
        public void Refresh()
        {
            // The local empire's index selects its entry, which is read by reference from the
            // per-empire array.
            int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            ref var empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];

            int localEmpireReligionIndex = empireInfo.ReligionIndex;
            // Defeat is tested as a bit in MiscFlags.
            if (localEmpireReligionIndex < 0 || (empireInfo.MiscFlags & EmpireMiscFlags.Defeated) != 0)
            {
                UITransform.VisibleSelf = false;
                return;
            }

            ref var religionInfo = ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[localEmpireReligionIndex];
            int leaderEmpireIndex = religionInfo.LeaderEmpireIndex;

            ref var tenetTiers = ref Snapshots.ReligionSnapshot.PresentationData.TenetTierInfo;

            bool isInReformation = Snapshots.ReligionSnapshot.PresentationData.Local.IsInReformation;
            if (isInReformation)
            {
                this.UITransform.VisibleSelf = false;
                return;
            }

            // Both values are filled through ref by TryComputeProgressToNextTenets; a false result
            // hides the group.
            int currentProgress = -1;
            int targetProgress = -1;
            // Compute up to next religion tier - with preview not taken into account
            bool canComputeProgress = GameUtils.Religion.TryComputeProgressToNextTenets(
                ref religionInfo, 
                ref tenetTiers, 
                ref currentProgress, 
                ref targetProgress);

            if (!canComputeProgress)
            {
                this.UITransform.VisibleSelf = false;
                return;
            }

            GameUtils.Religion.FindColor(ref religionInfo, ref Snapshots.ReligionSnapshot.PresentationData.TenetInfo, EmpireColor.Decoration2);

            this.title.Text = TextUtils.Localize(("%NextTenetTitle"), GameUtils.Religion.LocalizeReligionName(localEmpireReligionIndex, EmpireColor.Primary), false);

            this.gaugeValue.Text = currentProgress.ToString();
            if(this.tooltip != null)
            {
                this.tooltip.Message = TextUtils.Localize(("%NextTenetDescription"), currentProgress.ToString(), targetProgress.ToString(), GameUtils.GetEmpireName(leaderEmpireIndex, EmpireColor.Decoration2, false, false), true, false, false);
            }
            this.gaugeThreshold.Text = TextUtils.Localize(("%NextTenetGaugeTarget"), targetProgress.ToString(), false);

            // Float division, then clamped to the 0..1 range: 3 of 4 gives 0.75, while 5 of 4
            // would be clamped to 1.
            float currentRatio = (float)currentProgress / targetProgress;
            this.gauge.RightAnchor = this.gauge.RightAnchor.SetPercent(Mathf.Clamp01(currentRatio));
            // The blip sits at the gauge's right end and never goes below 0, and the width is read
            // after the anchor change; e.g. a width of 120 and a blip width of 8 put it at 112.
            this.gaugeBlip.X = Mathf.Max(this.gauge.Width - this.gaugeBlip.Width, 0f);

            this.styleTagsListeners.ClearTags(false, false);
            // The tag is applied when another empire leads the local religion.
            if (leaderEmpireIndex != empireIndex)
            {
                this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.NotReligiousLeader, false, false);
            }
            this.styleTagsListeners.ApplyTags(false);

            this.UITransform.VisibleSelf = true;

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
    }
}
