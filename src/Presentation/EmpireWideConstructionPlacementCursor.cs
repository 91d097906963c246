/*
 * Placement cursor for an empire-wide construction. Activate starts the settlement cursor snapshot
 * and the placement snapshot, and, if the terrain debugging service is loaded, binds a debug layer
 * that paints the construction's exclusion area around the current position. The area is green
 * when the position is valid and red when it is not. A left click on a valid position posts a
 * start order. When that order completes, a second order either completes the construction (god
 * mode) or makes the settlement participate, and the cursor then steps back. Deactivate stops the
 * snapshots and releases the layer.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Graphics;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;

namespace Cyrotor.Mercury.Presentation
{
    public class EmpireWideConstructionPlacementCursor : ConstructiblePlacementCursor<DistrictPlacementEvaluation>
    {
        protected override ConstructiblePlacementCursorSnapshot<DistrictPlacementEvaluation> PlacementCursorSnapshot
        {
            get
            {
                return Snapshots.EmpireWideConstructionPlacementCursorSnapshot;
            }
        }

        protected override bool CanRepeatPlacement
        {
            get
            {
                return false;
            }
        }

        public override void Activate(SimulationEntityGUID settlementGUID = default(SimulationEntityGUID))
        {
            int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            Snapshots.SettlementCursorSnapshot.Start(settlementGUID);

            WorldPosition worldPosition = Presentation.PresentationCursorController.CurrentHighlightedPosition;
            Snapshots.EmpireWideConstructionPlacementCursorSnapshot.Start(empireIndex, settlementGUID, this.ConstructibleDefinitionName, worldPosition);

            Snapshots.EmpireWideConstructionPlacementCursorSnapshot.PresentationDataChanged += this.OnPresentationDataChanged;

            // An instance kept from an earlier activation is reused. If the service is missing or
            // not loaded, no layer is bound, debugLayerId stays -1, and the area preview is
            // skipped.
            this.terrainDebuggingService = this.terrainDebuggingService != null ? this.terrainDebuggingService : RenderContextAccess.GetInstance<TerrainDebuggingService>(0);
            if (this.terrainDebuggingService != null && this.terrainDebuggingService.Loaded)
            {
                this.debugLayerId = this.terrainDebuggingService.BindDebugLayer(this.debugLayerName);
                // Force display this debug layer, will stay visible for the duration of the cursor...
                this.terrainDebuggingService.DisplayDebugLayer(this.debugLayerId);
            }

            Presentation.PresentationFimsController.StartEmpireWideConstructionFIMS();

            base.Activate(settlementGUID);
        }

        public override void Deactivate()
        {
            // Stopping the snapshot before unsubscribing can still raise a final change event into
            // this cursor.
            Snapshots.EmpireWideConstructionPlacementCursorSnapshot.Stop();
            Snapshots.EmpireWideConstructionPlacementCursorSnapshot.PresentationDataChanged -= this.OnPresentationDataChanged;

            Snapshots.SettlementCursorSnapshot.Stop();

            // Hexagons are cleared before the layer is unbound, and the id is reset to -1 so a
            // later preview does nothing until rebinding.
            if (this.debugLayerId >= 0 && this.terrainDebuggingService != null && this.terrainDebuggingService.Loaded)
            {
                this.terrainDebuggingService.ClearHexagons(this.debugLayerId);
                this.terrainDebuggingService.UnbindDebugLayer(this.debugLayerId);
                this.debugLayerId = -1;
            }

            Presentation.PresentationFimsController.StopEmpireWideConstructionFIMS();

            base.Deactivate();
        }

        public override void Back()
        {
            // A cursor opened from a settlement returns to that settlement's cursor. The GUID is
            // cleared afterwards, so a further Back goes to the default cursor.
            if (this.settlementGUID.IsValid)
            {
                Presentation.PresentationCursorController.ChangeToSettlementCursor(this.settlementGUID);
                this.settlementGUID = SimulationEntityGUID.Zero;
            }
            else
            {
                Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
            }
        }

        public override void OnClick(MouseButton mouseButton)
        {
            if (mouseButton != MouseButton.Left)
            {
                base.OnClick(mouseButton);
                return;
            }

            // Clicks on an invalid position are swallowed: no order is posted and the base click
            // handling does not run.
            if (!this.isCurrentPositionValid)
            {
                return;
            }

            var order = new OrderStartEmpireWideConstruction
            {
                EmpireWideConstructionName = this.ConstructibleDefinitionName,
                WorldPosition = this.currentPosition
            };

            // The order is tracked so its completion can post the follow-up completion or
            // participation order.
            SandboxManager.PostAndTrackOrder(order).UponCompletion(this.OrderStartEmpireWideConstruction_UponCompletion);
        }

        protected override void ActivateTutorialDomain()
        {
            Presentation.PresentationTutorialController.SetCursorDomain(Cyrotor.Mercury.Data.Tutorial.TutorialDomain.Settlement, this.settlementGUID);
        }

        protected override void OnPresentationDataChanged()
        {
            base.OnPresentationDataChanged();

            // Display area around the wonder
            this.UpdateAreaPreview();
        }

        private StaticString FindParticipationDefinitionName()
        {
            EmpireWideConstructionDefinition empireWideConstructionDef =
                Databases.GetDatabase<ConstructibleDefinition>(false).GetValue(this.ConstructibleDefinitionName) as EmpireWideConstructionDefinition;
            if (empireWideConstructionDef == null)
            {
                Diagnostics.LogWarning($"Unknown EmpireWideConstructionDefinition '{this.ConstructibleDefinitionName}'");
                return StaticString.Empty;
            }

            return empireWideConstructionDef.ParticipationDefinitionName;
        }

        private void UpdateAreaPreview()
        {
            // A value of -1 means no layer was bound in Activate.
            if (this.debugLayerId < 0)
            {
                return;
            }

            int exclusionRadius = Snapshots.EmpireWideConstructionPlacementCursorSnapshot.PresentationData.PlacementEvaluation.ExclusionRadius;
            if (exclusionRadius <= 0)
            {
                return;
            }

            this.terrainDebuggingService.ClearHexagons(this.debugLayerId);

            int numHexs = 0;
            // The tile count is the ring sum excluding the centre: radius 2 gives 6+12=18, and
            // radius 3 gives 18+18=36.
            for (int ring = 1; ring <= exclusionRadius; ++ring)
            {
                numHexs += 6 * ring;
            }

            // The tile buffer only ever grows. It may stay longer than numHexs, and its full
            // length is passed to the fill call.
            if (this.workingTileArray.Length < numHexs)
            {
                this.workingTileArray = new int[numHexs];
            }

            // Get all tiles of the wonder area
            if (!WorldPosition.TryFillNeighboursInRadius(this.currentPosition, exclusionRadius, this.workingTileArray, this.workingTileArray.Length))
            {
                // If the area cannot be filled, the layer stays cleared and is not redisplayed.
                return;
            }

            // The coordinate buffer is resized to exactly numHexs, because the whole array is
            // handed to SetHexagonsColor.
            if (this.workingCoordArray.Length != numHexs)
            {
                this.workingCoordArray = new OffsetCoords[numHexs];
            }

            for (int i = 0; i < numHexs; ++i)
            {
                this.workingCoordArray[i] = new WorldPosition(this.workingTileArray[i]).ToHexagonOffsetCoords();
            }

            if (this.isCurrentPositionValid)
            {
                this.terrainDebuggingService.SetHexagonsColor(this.debugLayerId, this.workingCoordArray, new UnityEngine.Color(0.0f, 1.0f, 0.0f, 0.5f));
            }
            else
            {
                this.terrainDebuggingService.SetHexagonsColor(this.debugLayerId, this.workingCoordArray, new UnityEngine.Color(1.0f, 0.0f, 0.0f, 0.5f));
            }

            this.terrainDebuggingService.DisplayDebugLayer(this.debugLayerId);
        }

        private void OrderStartEmpireWideConstruction_UponCompletion()
        {
            Order order = null;

            // In god mode the construction is completed straight away instead of adding a
            // settlement participation.
            if (GodMode.Enabled)
            {
                order = new OrderCompleteEmpireWideConstruction
                {
                    EmpireWideConstructionName = this.ConstructibleDefinitionName
                };
            }
            else
            {
                StaticString participationDefinitionName = this.FindParticipationDefinitionName();
                if (StaticString.IsNullOrEmpty(participationDefinitionName))
                {
                    Diagnostics.LogError($"EmpireWideParticipationDefinition could not be found for EmpireWideDefinition '{this.ConstructibleDefinitionName}'");
                    // Without a participation definition, no second order is sent and the cursor
                    // steps back at once.
                    this.Back();
                    return;
                }

                order = new OrderParticipateToEmpireWideConstruction
                {
                    SettlementGUID = this.SettlementGUID,
                    ConstructibleName = participationDefinitionName
                };
            }

            // Back runs only after the follow-up order completes, which returns to the settlement
            // cursor or the default cursor.
            SandboxManager.PostAndTrackOrder(order).UponCompletion(this.Back);
        }

        private int debugLayerId = -1;
        private string debugLayerName = "EmpireWideConstructionPlacementCursorClient";

        private int[] workingTileArray = new int[18]; // 6 + 12 -> tiles for aoe range of 2
        private Cyrotor.Hexagon.OffsetCoords[] workingCoordArray = new Cyrotor.Hexagon.OffsetCoords[18];

        [NonSerialized]
        private TerrainDebuggingService terrainDebuggingService;
    }
}
