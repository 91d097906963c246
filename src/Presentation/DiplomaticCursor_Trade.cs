/*
 * Shows trade roads between the local empire and the empire picked with this diplomatic cursor.
 * Selecting an empire starts the trade node snapshot with two empire indexes, ordered by the
 * stored display type, and unselecting stops it before the base class clears the selection.
 * Changing the display type stores it and, only while the snapshot is running, reorders the
 * indexes on the running snapshot instead of restarting it.
 */
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.Presentation
{
	public class DiplomaticCursor_Trade : BaseDiplomaticCursorWithEmpire
	{
        public override void SelectEmpire(int empireIndex)
        {
            base.SelectEmpire(empireIndex);

            // If the stored type matches neither case, no snapshot is started for the new
            // selection.
            switch (tradeRoadDisplayType)
            {
                case PresentationTradeRoadController.TradeRoadDisplayType.ImportsFromSelectedEmpire:
                    // Imports pass the local empire first and the selected empire second; exports
                    // pass them in the opposite order.
                    Snapshots.TradeNodeSnapshot.Start(TradeNodeSnapshot.ActivationFlags.DisplayTradeRoads, Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex, base.SelectedEmpireIndex);
                    break;
                case PresentationTradeRoadController.TradeRoadDisplayType.ExportsToSelectedEmpire:
                    Snapshots.TradeNodeSnapshot.Start(TradeNodeSnapshot.ActivationFlags.DisplayTradeRoads, SelectedEmpireIndex, Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
                    break;
            }
        }
        public override void UnselectEmpire()
        {
            Snapshots.TradeNodeSnapshot.Stop();

            base.UnselectEmpire();
        }

        public void UpdateLocalEmpireImportationState(PresentationTradeRoadController.TradeRoadDisplayType tradeRoadDisplayType)
        {
            this.tradeRoadDisplayType = tradeRoadDisplayType;

            // While the snapshot is stopped only the stored type changes, and it takes effect on
            // the next SelectEmpire.
            if (Snapshots.TradeNodeSnapshot.Enabled)
            {
                int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
                switch (this.tradeRoadDisplayType)
                {
                    case PresentationTradeRoadController.TradeRoadDisplayType.ImportsFromSelectedEmpire:
                        Snapshots.TradeNodeSnapshot.UpdateEmpireIndexes(localEmpireIndex, SelectedEmpireIndex);
                        break;
                    case PresentationTradeRoadController.TradeRoadDisplayType.ExportsToSelectedEmpire:
                        Snapshots.TradeNodeSnapshot.UpdateEmpireIndexes(SelectedEmpireIndex, localEmpireIndex);
                        break;
                    default:
                        Diagnostics.LogError($"Unhandled enum '{this.tradeRoadDisplayType.GetType()}' value: '{this.tradeRoadDisplayType}' ");
                        break;
                }
            }
        }


        /// <summary>
        /// Starts as imports until UpdateLocalEmpireImportationState is called.
        /// </summary>
        private PresentationTradeRoadController.TradeRoadDisplayType tradeRoadDisplayType = PresentationTradeRoadController.TradeRoadDisplayType.ImportsFromSelectedEmpire;
    }
}
