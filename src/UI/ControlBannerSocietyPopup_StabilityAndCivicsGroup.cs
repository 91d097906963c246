/*
 * Fills the stability and civics panel from the current empire's info. Refresh takes the
 * EmpireInfo by reference once and passes it by ref to each helper. The incoming-revolution and
 * revolution helpers each show or hide their group and return whether their state applies. Those
 * two flags then decide which extra paragraphs the stability tooltip gets. The stability label and
 * tooltip text are built in the StringBuilder exposed by Utils.GameUtils. The label text is copied
 * out with ToString before the builder is cleared and refilled for the tooltip.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Widgets;
using System.Text;
using UnityEngine;
using Cyrotor.Extensions;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// Manage the Stability and Civics UI Groups at the botton of the Civic Menu.
    /// </summary>
    public class ControlBannerSocietyPopup_StabilityAndCivicsGroup : UIComponent
    {
        #region Inspector Fields

        /// <summary>
        /// Written on every Refresh that finds a stability definition name; unlike the two tooltips
        /// below, it is used without a null check.
        /// </summary>
        [SerializeField]
        private UILabel empireStabilityLabel;

        /// <summary>
        /// When assigned, gets the stability description localized with the formatted stability
        /// value.
        /// </summary>
        [SerializeField, Tooltip("Optional")]
        private UITooltip empireStabilityHeaderTooltip;

        /// <summary>
        /// When assigned, gets the detailed stability text, plus one line each for an incoming or
        /// ongoing revolution.
        /// </summary>
        [SerializeField, Tooltip("Optional")]
        private UITooltip empireStabilityTooltip;

        /// <summary>
        /// This group is shown only while TryComputeIncomingRevolutionData returns true.
        /// </summary>
        [Header("Incoming Revolution")]

        [SerializeField]
        private UITransform incomingRevolutionGroup;

        [SerializeField]
        private LinearGauge incomingRevolutionGauge;

        [SerializeField]
        private UILabel incomingRevolutionTurnsCountLabel;

        /// <summary>
        /// This group is shown only while TryComputeRevolutionData returns true.
        /// </summary>
        [Header("Revolution")]

        [SerializeField]
        private UITransform revolutionGroup;

        [SerializeField]
        private LinearGauge revolutionGauge;

        [SerializeField]
        private UILabel revolutionTurnsCountLabel;

        [Header("Votable Civics")]

        [SerializeField]
        private UILabel numberOfAvailableCivicsLabel;

        #endregion

        #region Public API

        /// <summary>
        /// Refresh the Content.
        /// </summary>
        public void Refresh()
        {
            // Held by ref and passed by ref to every helper, so each of them reads the same
            // EmpireInfo storage.
            ref EmpireInfo currentEmpireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();

            // Both revolution refreshes run before the stability refresh because their results
            // choose the extra tooltip paragraphs.
            bool anyIncomingRevolution = RefreshIncomingRevolution(ref currentEmpireInfo);
            bool anyRevolution = RefreshRevolution(ref currentEmpireInfo);
            RefreshEmpireStability(ref currentEmpireInfo, anyRevolution, anyIncomingRevolution);

            // The count is given to AddParam twice: once as formatted text and once as the raw
            // number.
            this.numberOfAvailableCivicsLabel.Text = Utils.TextUtils.StartLocalize("%SocietyPopupAvailableCivicsCount", 1).
                AddParam(Utils.FormatUtils.FormatAmount(currentEmpireInfo.NumberOfAvailableCivics, false), currentEmpireInfo.NumberOfAvailableCivics, false).
                Translate($"{currentEmpireInfo.NumberOfAvailableCivics} [Civics] Votable Civics");
        }

        #endregion

        #region Private API

        /// <summary>
        /// Writes "title value" to the label, then fills the optional tooltips; the two flags come
        /// from the revolution refreshes in Refresh.
        /// </summary>
        private void RefreshEmpireStability(ref EmpireInfo currentEmpireInfo, bool anyRevolution, bool anyIncomingRevolution)
        {
            // With no definition name there is no title to show, so a warning is logged and the
            // label and both tooltips keep their previous text.
            if (Cyrotor.StaticString.IsNullOrEmpty(currentEmpireInfo.EmpireStabilityDefinitionName))
            {
                Diagnostics.LogWarning("LocalEmpire has no EmpireStabilityDefinitionName");
                return;
            }

            string stabilityDefinitionTitle = Utils.DataUtils.GetLocalizedTitle(currentEmpireInfo.EmpireStabilityDefinitionName);
            // Stability is scaled by 0.01 before formatting, so 65 becomes 0.65. This one string
            // feeds the label and both tooltips.
            string empireStabilityText = Utils.FormatUtils.FormatAmount(currentEmpireInfo.EmpireStability * 0.01f);

            // Cleared here and again before the tooltip text, because the same builder produces
            // both strings.
            StringBuilder stringBuilder = Utils.GameUtils.StringBuilder;
            stringBuilder.Clear();
            stringBuilder.Append(stabilityDefinitionTitle);
            stringBuilder.Append(" ");
            stringBuilder.Append(empireStabilityText);

            // ToString copies the label text out before the builder is cleared for the tooltip
            // below.
            this.empireStabilityLabel.Text = stringBuilder.ToString();

            if (this.empireStabilityHeaderTooltip != null)
            {
                this.empireStabilityHeaderTooltip.Message = Utils.TextUtils.Localize("%SocietyPopupEmpireStabilityDescription", empireStabilityText);
            }

            if (this.empireStabilityTooltip != null)
            {
                stringBuilder.Clear();
                Utils.TextUtils.StartLocalize("%SocietyPopupEmpireStabilityDetails", 2).
                    AddParam(empireStabilityText).
                    AddParam(stabilityDefinitionTitle).
                    Translate(stringBuilder, $"Your Empire [PublicOrderColored] Stability is at {empireStabilityText}, meaning {stabilityDefinitionTitle}");

                // The incoming data is computed again here because RefreshIncomingRevolution
                // returned only the flag; only numberOfTurns is used.
                if (anyIncomingRevolution)
                {
                    float incomingRevolutionProgress = 0f;
                    float incomingRevolutionRate = 0f;
                    int numberOfTurns = 0;

                    Utils.GameUtils.Society.TryComputeIncomingRevolutionData(ref currentEmpireInfo, ref incomingRevolutionProgress, ref incomingRevolutionRate, ref numberOfTurns);
                    string durationText = Utils.FormatUtils.FormatDuration(numberOfTurns);

                    // Each extra paragraph starts on a new line after the base details; both can
                    // be appended when both flags are true.
                    stringBuilder.AppendLine();
                    Utils.TextUtils.StartLocalize("%SocietyPopupEmpireStabilityDetailsRevolutionIncoming", 1).
                        AddParam(durationText).
                        Translate(stringBuilder, $"If this situation remain for {durationText}, a Revolution will happen, whilch will slow down your economy and reset all your Civics choices. You need to improve your empire [PublicOrderColored] Stability in order to avoid a Revolution");
                }

                if (anyRevolution)
                {
                    float revolutionProgress = 0f;
                    int numberOfTurns = 0;

                    Utils.GameUtils.Society.TryComputeRevolutionData(ref currentEmpireInfo, ref revolutionProgress, ref numberOfTurns);
                    string durationText = Utils.FormatUtils.FormatDuration(numberOfTurns);

                    stringBuilder.AppendLine();
                    Utils.TextUtils.StartLocalize("%SocietyPopupEmpireStabilityDetailsRevolution", 1).
                        AddParam(durationText).
                        Translate(stringBuilder, $"A Revolution is Ongoing. You must wait {durationText} before things calm down. Then you will be able to enact new choices for the Civics you've already encountered.");
                }


                // Assigned once, after every paragraph has been appended to the builder.
                this.empireStabilityTooltip.Message = stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Shows the incoming-revolution gauge and turn count when the society computation reports
        /// one; the returned flag is reused by the stability tooltip.
        /// </summary>
        private bool RefreshIncomingRevolution(ref EmpireInfo currentEmpireInfo)
        {
            float incomingRevolutionProgress = 0f;
            float incomingRevolutionRate = 0f;
            int numberOfTurns = -1;

            bool anyIncomingRevolution = Utils.GameUtils.Society.TryComputeIncomingRevolutionData(ref currentEmpireInfo, ref incomingRevolutionProgress, ref incomingRevolutionRate, ref numberOfTurns);
            this.incomingRevolutionGroup.VisibleSelf = anyIncomingRevolution;

            if (anyIncomingRevolution)
            {
                // MainValue is the current progress and NextValue adds the rate, e.g. progress 0.4
                // with rate 0.1 gives a next value of 0.5.
                this.incomingRevolutionGauge.MainValue = incomingRevolutionProgress;
                this.incomingRevolutionGauge.NextValue = incomingRevolutionProgress + incomingRevolutionRate;
                this.incomingRevolutionTurnsCountLabel.Text = Utils.FormatUtils.FormatDuration(numberOfTurns);
            }

            return anyIncomingRevolution;
        }

        /// <summary>
        /// Shows the ongoing-revolution gauge and turn count when one is reported; the returned
        /// flag is reused by the stability tooltip.
        /// </summary>
        private bool RefreshRevolution(ref EmpireInfo currentEmpireInfo)
        {
            float revolutionProgress = 0f;
            int numberOfTurns = -1;

            bool anyRevolution = Utils.GameUtils.Society.TryComputeRevolutionData(ref currentEmpireInfo, ref revolutionProgress, ref numberOfTurns);
            this.revolutionGroup.VisibleSelf = anyRevolution;

            if (anyRevolution)
            {
                // The gauge shows what remains, e.g. progress 0.25 gives 0.75, so it empties as
                // the revolution proceeds.
                this.revolutionGauge.MainValue = 1f - revolutionProgress;
                this.revolutionTurnsCountLabel.Text = Utils.FormatUtils.FormatDuration(numberOfTurns);
            }

            return anyRevolution;
        }
        #endregion
    }
}
