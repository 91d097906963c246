/*
 * Shows one end-game statistic as a title and a formatted amount, with both chosen by the info
 * type the line is bound to.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Renderers;
using Cyrotor.UI;
using UnityEngine;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class EndGameStatisticsPanel_Line : UIComponent
    {
        [SerializeField]
        private UILabel title = null;
        [SerializeField]
        private UILabel description = null;

        /// <summary>
        /// Stays Invalid until Bind, and Refresh uses it to pick which value to display.
        /// </summary>
        private EndGameStatisticInfoType infoType;
        public bool IsBound
        {
            get
            {
                return this.infoType != EndGameStatisticInfoType.Invalid;
            }
        }

        public void Bind(EndGameStatisticInfoType endGameStatisticInfoType)
        {
            this.infoType = endGameStatisticInfoType;

            var mapper = DataUtils.EnumUIMappers.GetEnumUIMapper(this.infoType);
            // Falls back to error text built from the type name when the type has no mapper or the
            // mapper has no title.
            this.title.Text = ((mapper != null) ? mapper.Title : null) ?? TextUtils.ErrorText(this.infoType.ToString());
        }
        public void Unbind()
        {
            this.infoType = EndGameStatisticInfoType.Invalid;
        }

        public void Refresh(ref EmpireStatistics empireStatistics, ref GameStatisticsSnapshot.MiscStats endGameStats)
        {
            // Types not handled by the switch, including Invalid, display zero.
            FixedPoint amount = FixedPoint.Zero;

            switch (this.infoType)
            {
                case EndGameStatisticInfoType.NumberOfTerritories:
                    amount = endGameStats.OutpostNumber + endGameStats.TerritoryAttachedToCity;
                    break;
                case EndGameStatisticInfoType.NumberOfExtensions:
                    amount = endGameStats.ExtensionNumber;
                    break;
                case EndGameStatisticInfoType.NumberOfWonBattles:
                    // Won battles are computed from the empire statistics, while territories and
                    // extensions come from the misc stats argument.
                    amount = empireStatistics.ComputeNumberOfWonBattles();
                    break;
                case EndGameStatisticInfoType.NumberOfKilledUnits:
                    amount = empireStatistics.AggregationData.NumberOfOtherUnitsKilledByMe;
                    break;
                default:
                    break;
            }

            description.Text = FormatUtils.FormatAmount(amount);
        }
    }
}
