/*
 * Shows the reformation status of the local empire's religion: a description naming the religion,
 * a gauge of elapsed time, the remaining turns, and an optional tooltip. The group is hidden
 * unless the local empire is in reformation and has a religion.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class ControlBannerReligionPopup_ReformationGroup : UIComponent
    {
        [SerializeField]
        UILabel descriptionLabel;

        [SerializeField]
        LinearGauge progressGauge;

        [SerializeField]
        UILabel progressTurnCountLabel;

        [Header("Optional")]
        [SerializeField]
        UITooltip tooltip;
        public void Refresh()
        {
            if (!Snapshots.ReligionSnapshot.PresentationData.Local.IsInReformation)
            {
                UITransform.VisibleSelf = false;
                return;
            }

            int localEmpireReligionIndex = GameUtils.GetCurrentEmpireInfo().ReligionIndex;
            if (localEmpireReligionIndex < 0)
            {
                UITransform.VisibleSelf = false;
                return;
            }

            string localizedReligionReadableName = GameUtils.Religion.LocalizeReligionName(localEmpireReligionIndex, EmpireColor.Decoration2);
            int totalDuration = Snapshots.ReligionSnapshot.PresentationData.ReformationDuration;
            int remainingDuration = Snapshots.ReligionSnapshot.PresentationData.Local.ReformationRemainingTurns;
            // Formatted once and reused by both the label and the tooltip.
            string remainingDurationText = FormatUtils.FormatDuration(remainingDuration, true);

            this.descriptionLabel.Text = TextUtils.Localize("%ControlBannerReligionPopupReformationDescription", localizedReligionReadableName, false);
            // The gauge shows the elapsed fraction: 10 total turns with 4 remaining gives 1 - 0.4
            // = 0.6, and a total of 0 gives 0 instead of a division by zero.
            this.progressGauge.MainValue = totalDuration > 0 ? 1f - (float)remainingDuration / (float)totalDuration : 0f;
            this.progressTurnCountLabel.Text = remainingDurationText;
            if (this.tooltip != null)
            {
                this.tooltip.Message = TextUtils.Localize("%ControlBannerReligionPopupReformationTooltip", localizedReligionReadableName, remainingDurationText, false, true);
            }

            this.UITransform.VisibleSelf = true;
        }
    }
}
