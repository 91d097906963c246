/*
 * Adds train station placement on top of district placement: activation starts the station
 * snapshot at the settlement and the currently highlighted position and subscribes to its change
 * event, each cursor move passes the new position to the snapshot, and deactivation unsubscribes
 * and stops the snapshot before the base cursor deactivates.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class TrainStationPlacementCursor : DistrictPlacementCursor
    {
        public override void Activate(SimulationEntityGUID settlementGUID)
        {
            Snapshots.TrainStationPlacementCursorSnapshot.Start(settlementGUID, Presentation.PresentationCursorController.CurrentHighlightedPosition);
            // Removed again in Deactivate, before Stop, so this handler stays attached only while
            // the cursor is active.
            Snapshots.TrainStationPlacementCursorSnapshot.PresentationDataChanged += OnStationDataChanged;

            base.Activate(settlementGUID);
        }

        public override void Deactivate()
        {
            Snapshots.TrainStationPlacementCursorSnapshot.PresentationDataChanged -= OnStationDataChanged;
            Snapshots.TrainStationPlacementCursorSnapshot.Stop();

            base.Deactivate();
        }

        public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
        {
            base.OnPositionChanged(newPosition, oldPosition);
            Snapshots.TrainStationPlacementCursorSnapshot.UpdateStationPosition(newPosition);
        }

        protected void OnStationDataChanged()
        {
            SimulationEntityGUID currentSettlementGUID = Snapshots.TrainStationPlacementCursorSnapshot.PresentationData.SettlementGUID;
        }
    }
}
