/*
 * Runs the cursor used to pick a destination airport for an army, with the path action fixed to
 * airport strike. While active, it runs a snapshot of the local empire's airports. If the terrain
 * debugging service is loaded, it also paints every airport tile green on a debug layer and
 * repaints whenever the snapshot data changes. ActivateCursor and DeactivateCursor form a pair:
 * the snapshot start, the event subscription and the layer binding made on activation are each
 * undone on deactivation. Each move of the cursor requests new pathfinding feedback.
 */
namespace Cyrotor.Mercury.Presentation
{
    using System;
    using Cyrotor;
    using Cyrotor.Graphics;
    using Cyrotor.Hexagon;
    using Cyrotor.Mercury.Data.Simulation;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Terrain;
    using Cyrotor.Mercury.Simulation;
    using UnityEngine;

    public class DestinationAirportSelectionCursor : BaseArmyCursor
    {
        /// <summary>
        /// Static, so every instance of this cursor requests feedback with the same action.
        /// </summary>
        private static PathArmyAction forcedArmyAction = PathArmyAction.AirportStrike;
        private string debugLayerName = "DestinationAirportSelectionCursor";
        /// <summary>
        /// Looked up once on first activation and then reused.
        /// </summary>
        [NonSerialized]
        private TerrainDebuggingService terrainDebuggingService;
        private int debugLayerId;
        /// <summary>
        /// True only between a successful bind in ActivateCursor and the unbind in
        /// DeactivateCursor. Every call to the debugging service checks it, because the service may
        /// be missing or not loaded.
        /// </summary>
        private bool debugLayerBound;

        public override void Back()
        {
            // Goes back to the army cursor when an army entity is set, otherwise to the default
            // cursor.
            if (this.EntityGUID.IsValid)
            {
                Presentation.PresentationCursorController.ChangeToArmyCursor(this.EntityGUID);
            }
            else
            {
                Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
            }
        }

        public override void OnPositionChanged(Cyrotor.Mercury.WorldPosition newPosition, Cyrotor.Mercury.WorldPosition oldPosition)
        {
            base.OnPositionChanged(newPosition, oldPosition);

            this.AsyncRequestDynamicPathfindingFeedback(forcedArmyAction);
        }

        protected override void ActivateCursor(SimulationEntityGUID armyGuid)
        {
            // Start snapshot to display air base network
            int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmy(armyGuid);
            // The snapshot is started from the army's current position, for the local empire.
            Snapshots.DestinationAirportSelectionCursorSnapshot.Start(empireIndex, armyGuid, army.WorldPosition);

            this.terrainDebuggingService = this.terrainDebuggingService != null ? this.terrainDebuggingService : RenderContextAccess.GetInstance<TerrainDebuggingService>();
            if ((this.terrainDebuggingService != null) && this.terrainDebuggingService.Loaded)
            {
                this.debugLayerId = this.terrainDebuggingService.BindDebugLayer(this.debugLayerName);
                this.debugLayerBound = true;
                this.terrainDebuggingService.DisplayDebugLayer(this.debugLayerId);

                // The layer is painted once here, because the change event is only subscribed
                // below.
                this.UpdateAirportDebugDisplay();
            }

            Snapshots.DestinationAirportSelectionCursorSnapshot.PresentationDataChanged += this.OnPresentationDataChanged;

            base.ActivateCursor(armyGuid);
        }

        protected override void DeactivateCursor()
        {
            // Stop snapshot to display air base network
            Snapshots.DestinationAirportSelectionCursorSnapshot.Stop();
            Snapshots.DestinationAirportSelectionCursorSnapshot.PresentationDataChanged -= this.OnPresentationDataChanged;

            // The layer is cleared and unbound here only when activation bound it.
            if (this.debugLayerBound)
            {
                this.terrainDebuggingService.ClearHexagons(this.debugLayerId);
                this.terrainDebuggingService.UnbindDebugLayer(this.debugLayerId);
                this.debugLayerBound = false;
            }

            base.DeactivateCursor();
        }

        protected virtual void OnPresentationDataChanged()
        {
            if (this.debugLayerBound)
            {
                this.UpdateAirportDebugDisplay();
            }
        }
        
        protected virtual void UpdateAirportDebugDisplay()
        {
            // Clearing first means airports that have left the snapshot data are not left painted.
            this.terrainDebuggingService.ClearHexagons(this.debugLayerId);

            DestinationAirportSelectionCursorSnapshot.Data presentationData = Snapshots.DestinationAirportSelectionCursorSnapshot.PresentationData;
            int count = presentationData.AirportCount;

            // Loops up to AirportCount, not the length of AirportInfos, and colours each airport's
            // tile the same green.
            for (int index = 0; index < count; index++)
            {
                Cyrotor.Mercury.WorldPosition worldPosition = new Cyrotor.Mercury.WorldPosition(presentationData.AirportInfos[index].TileIndex);
                OffsetCoords tileCoords = worldPosition.ToHexagonOffsetCoords();
                this.terrainDebuggingService.SetHexagonColor(this.debugLayerId, tileCoords, new Color(0.0f, 0.5f, 0.0f));
            }

            this.terrainDebuggingService.DisplayDebugLayer(this.debugLayerId);
        }
    }
}
