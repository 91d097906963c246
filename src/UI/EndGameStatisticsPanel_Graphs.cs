/*
 * Plots one statistic over the recorded turns as one line per empire, drawn from a pool of
 * GraphWidget children cloned from a sample and sharing one GraphWidget.Frame.
 * TryReloadGraphValues reads per-turn values through a static table indexed by statistic type,
 * gathers common extrema, computes the frame and draws each line in its empire's colour.
 * UnloadValues clears the lines and the shadow and resets the frame, so ValuesLoaded becomes
 * false. HighlightEmpire thickens one line and copies its values into the shadow graph. Each time
 * the pool grows, the params controller rescans its graphs.
 */
using Cyrotor;
using Cyrotor.Graphics.Events;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using System;
using UnityEngine;
using Cyrotor.Mercury.Data.Simulation;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class EndGameStatisticsPanel_Graphs : UIShowable
    {
        /// <summary>
        /// Reads one statistic from one turn's record, taken by reference.
        /// </summary>
        private delegate FixedPoint FindValue(ref EmpireTurnStatistics turnStatistics);

        /// <summary>
        /// The table is sized by the number of EndGameStatisticType values and filled by the static
        /// constructor. Any type not assigned there keeps a null entry.
        /// </summary>
        private static readonly FindValue[] FindValuePerEndGameStat = new FindValue[Enum.GetValues(typeof(EndGameStatisticType)).Length];

        [SerializeField]
        private UITransform graphWidgetGroup = null;
        [SerializeField]
        private GraphWidget graphWidgetSample = null;

        [SerializeField]
        private GraphWidget graphShadow = null;

        [SerializeField]
        private EndGameStatisticsPanel_GraphParamsController graphsController = null;

        /// <summary>
        /// The frame stays invalid until a successful reload, and ValuesLoaded reports whether it
        /// is valid.
        /// </summary>
        private GraphWidget.Frame graphFrame = GraphWidget.Frame.Invalid;
        public bool ValuesLoaded
        {
            get
            {
                return graphFrame.IsValid();
            }
        }

        private GraphWidget[] graphPerEmpireIndex;

        /// <summary>
        /// Holds one point array per empire, where x is the turn index and y is the statistic
        /// value.
        /// </summary>
        private Vector2[][] graphValuesPerEmpireIndex;
        /// <summary>
        /// The frame is returned by reference, so callers share the live frame and can change it.
        /// </summary>
        public ref GraphWidget.Frame GraphFrame
        {
            get
            {
                return ref this.graphFrame;
            }
        }

        static EndGameStatisticsPanel_Graphs()
        {
            FindValuePerEndGameStat[(int)EndGameStatisticType.Fame] = FindValues.Fame;
            FindValuePerEndGameStat[(int)EndGameStatisticType.Food] = FindValues.Food;
            FindValuePerEndGameStat[(int)EndGameStatisticType.Industry] = FindValues.Industry;
            FindValuePerEndGameStat[(int)EndGameStatisticType.Money] = FindValues.Money;
            FindValuePerEndGameStat[(int)EndGameStatisticType.Science] = FindValues.Science;
            FindValuePerEndGameStat[(int)EndGameStatisticType.Influence] = FindValues.Influence;
            FindValuePerEndGameStat[(int)EndGameStatisticType.Stability] = FindValues.Stability;
            FindValuePerEndGameStat[(int)EndGameStatisticType.Populations] = FindValues.Populations;
            FindValuePerEndGameStat[(int)EndGameStatisticType.ReligionFollowers] = FindValues.ReligionFollowers;
            FindValuePerEndGameStat[(int)EndGameStatisticType.Technologies] = FindValues.Technologies;
            FindValuePerEndGameStat[(int)EndGameStatisticType.TradeRoads] = FindValues.TradeRoads;
            FindValuePerEndGameStat[(int)EndGameStatisticType.Units] = FindValues.Units;
            FindValuePerEndGameStat[(int)EndGameStatisticType.Cities] = FindValues.Cities;
        }

        public void Reserve(int numberOfEmpire)
        {
            // The pool only grows. After growth the widget array is fetched again and the
            // controller rescans its graphs, so new lines receive the current max-ordinate ratio.
            if((this.graphPerEmpireIndex?.Length ?? 0) < numberOfEmpire)
            {
                this.graphWidgetGroup.ReserveChildren(numberOfEmpire, this.graphWidgetSample.transform, "Item");
                this.graphPerEmpireIndex = this.graphWidgetGroup.GetComponentsInChildren<GraphWidget>();
                this.graphsController.ReloadGraphs();
            }
        }

        public bool TryReloadGraphValues(EmpireStatistics[] allEmpireStatistics, EndGameStatisticType type, int numberOfOrdinateTicks)
        {
            // Only the array's length is used here. The per-turn data is read from the
            // presentation snapshot at the same empire index.
            int numberOfEmpires = allEmpireStatistics.Length;
            // The buffer is sized to numberOfEmpires, so RefreshGraphs draws only current rows.
            if (numberOfEmpires != (graphValuesPerEmpireIndex?.Length ?? 0))
            {
                // Resizing keeps the existing per-empire arrays, and each one is resized again
                // below to its own empire's turn count.
                Array.Resize(ref this.graphValuesPerEmpireIndex, numberOfEmpires);
            }

            // The extrema are shared across the whole loop, so every empire's line is drawn in one
            // common frame.
            var minAbscissaOrdinate = Vector2.zero;
            var maxAbscissaOrdinate = Vector2.zero;

            for (int empireIndex = 0; empireIndex < numberOfEmpires; empireIndex++)
            {
                ref EmpireStatistics empireStat = ref Snapshots.GameStatisticsSnapshot.PresentationData.EmpireStatistics[empireIndex];
                Array.Resize(ref graphValuesPerEmpireIndex[empireIndex], empireStat.NumberOfRecordedEmpireTurns);

                for (int iTurn = 0; iTurn < empireStat.NumberOfRecordedEmpireTurns; iTurn++)
                {
                    // The turn index becomes the x coordinate. For example, 40 recorded turns give
                    // x values from 0 to 39.
                    FixedPoint value = FindValuePerEndGameStat[(int)type].Invoke(ref empireStat.PerTurnData[iTurn]);
                    this.graphValuesPerEmpireIndex[empireIndex][iTurn] = new Vector2((float)iTurn, (float)value);
                }

                GraphWidget.ComputeExtrema(this.graphValuesPerEmpireIndex[empireIndex], ref minAbscissaOrdinate, ref maxAbscissaOrdinate);
            }

            // A range that is approximately flat on either axis produces no frame. The method then
            // returns false and leaves the drawn lines and the previous frame untouched.
            if(Mathf.Approximately(minAbscissaOrdinate.x, maxAbscissaOrdinate.x)
                || Mathf.Approximately(minAbscissaOrdinate.y, maxAbscissaOrdinate.y))
            {
                return false;
            }

            var typeMapper = DataUtils.EnumUIMappers.GetEnumUIMapper<EndGameStatisticTypeUIMapper>(type);
            if(typeMapper != null
                && typeMapper.ForceIntegerOrdinates)
            {
                // Statistics marked as integer-only get at most one tick per unit. For example, a
                // maximum of 3 caps 8 requested ticks to 3.
                numberOfOrdinateTicks = Mathf.Min(numberOfOrdinateTicks, (int)maxAbscissaOrdinate.y);
            }

            this.graphFrame = GraphWidget.ComputeFrame(ref minAbscissaOrdinate, ref maxAbscissaOrdinate, numberOfOrdinateTicks);
            // By this point graphFrame has already been overwritten, so an invalid result also
            // makes ValuesLoaded false.
            if (!this.graphFrame.IsValid())
            {
                return false;
            }

            this.RefreshGraphs();
            return true;
        }

        public void UnloadValues()
        {
            this.ClearGraphs();
            this.graphShadow.Clear();

            this.graphFrame = GraphWidget.Frame.Invalid;
        }

        public void HighlightEmpire(int selectedEmpireIndex)
        {
            // Lines are shown contiguously from index 0, so the first hidden widget ends the loop.
            int numberOfGraphs = this.graphPerEmpireIndex.Length;
            for (int i = 0; i < numberOfGraphs; i++)
            {
                GraphWidget graphWidget = this.graphPerEmpireIndex[i];
                if (!graphWidget.UITransform.VisibleSelf)
                {
                    break;
                }

                if (i == selectedEmpireIndex)
                {
                    graphWidget.SetThickness(3f);
                    graphWidget.transform.SetAsLastSibling();
                }
                else
                {
                    graphWidget.SetThickness(2f);
                }
            }

            // The index also selects the buffered values, so it must be below the empire count of
            // the last reload.
            this.graphShadow.Refresh(graphValuesPerEmpireIndex[selectedEmpireIndex], ref this.graphFrame);
        }

        /// <summary>
        /// Draws every buffered row.
        /// </summary>
        private void RefreshGraphs()
        {
            // The number of lines follows the value buffer, not the pool size, and any extra
            // pooled widgets are cleared and hidden below.
            int numberOfGraphs = this.graphValuesPerEmpireIndex.Length;

            this.Reserve(numberOfGraphs);

            int iGraph = 0;
            for (; iGraph < numberOfGraphs; iGraph++)
            {
                GraphWidget graphWidget = this.graphPerEmpireIndex[iGraph];
                graphWidget.Refresh(graphValuesPerEmpireIndex[iGraph], ref this.graphFrame);
                // The colour comes from the index, so each line takes the colour of the empire at
                // that position.
                graphWidget.SetColor(GameUtils.GetEmpireColor(iGraph));

                graphWidget.UITransform.VisibleSelf = true;
            }

            this.ClearGraphs(iGraph);
        }

        private void ClearGraphs(int startIndex = 0)
        {
            // A pool that was never reserved counts as zero graphs.
            int numberOfGraphs = this.graphPerEmpireIndex?.Length ?? 0;
            for (int iGraph = startIndex; iGraph < numberOfGraphs; iGraph++)
            {
                GraphWidget graphWidget = this.graphPerEmpireIndex[iGraph];
                graphWidget.Clear();

                graphWidget.UITransform.VisibleSelf = false;
            }
        }

        #region FindValues

        private static class FindValues
        {
            /// <summary>
            /// Each reader returns one field of the turn record. Food through Influence read
            /// produced amounts, and the last six read counts.
            /// </summary>
            public static FixedPoint Fame(ref EmpireTurnStatistics turnStat) { return turnStat.Fame; }
            public static FixedPoint Food(ref EmpireTurnStatistics turnStat) { return turnStat.FoodProduced; }
            public static FixedPoint Industry(ref EmpireTurnStatistics turnStat) { return turnStat.IndustryProduced; }
            public static FixedPoint Money(ref EmpireTurnStatistics turnStat) { return turnStat.MoneyProduced; }
            public static FixedPoint Science(ref EmpireTurnStatistics turnStat) { return turnStat.ScienceProduced; }
            public static FixedPoint Influence(ref EmpireTurnStatistics turnStat) { return turnStat.InfluenceProduced; }
            public static FixedPoint Stability(ref EmpireTurnStatistics turnStat) { return turnStat.EmpireStability; }
            public static FixedPoint Populations(ref EmpireTurnStatistics turnStat) { return turnStat.NumberOfPopulations; }
            public static FixedPoint ReligionFollowers(ref EmpireTurnStatistics turnStat) { return turnStat.NumberOfFollowers; }
            public static FixedPoint Technologies(ref EmpireTurnStatistics turnStat) { return turnStat.NumberOfTechnologies; }
            public static FixedPoint TradeRoads(ref EmpireTurnStatistics turnStat) { return turnStat.NumberOfTradeRoads; }
            public static FixedPoint Units(ref EmpireTurnStatistics turnStat) { return turnStat.NumberOfMilitaryUnits; }
            public static FixedPoint Cities(ref EmpireTurnStatistics turnStat) { return turnStat.NumberOfCities; }
        }

        #endregion
    }
}
