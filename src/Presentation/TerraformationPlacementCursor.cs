/*
 * Runs the terraformation placement cursor for one settlement: Activate starts the settlement and
 * placement snapshots, subscribes to placement updates and binds a terrain debug layer, and
 * Deactivate undoes each step. Every update for the cursor's settlement repaints that layer with
 * only the current hovered hex, green when the placement is valid and faint white otherwise.
 */
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using UnityEngine;
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Presentation
{
	public class TerraformationPlacementCursor : ConstructiblePlacementCursor<PlacementEvaluation>
	{
		/// <summary>
		/// Stays -1 while no debug layer is bound; it is only set when the service was loaded at
		/// bind time, so code guarded by debugLayerId &gt;= 0 can use terrainDebuggingService
		/// without a null check.
		/// </summary>
		private int debugLayerId = -1;

		private string debugLayerName = "TerraformationPlacementCursor";

		protected override ConstructiblePlacementCursorSnapshot<PlacementEvaluation> PlacementCursorSnapshot
		{
			get
			{
				return Snapshots.TerraformationPlacementCursorSnapshot;
			}
		}

		public override void Activate(SimulationEntityGUID settlementGUID)
		{
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			Snapshots.SettlementCursorSnapshot.Start(settlementGUID);
			Snapshots.AffinityPanelSnapshot.SelectSettlement(settlementGUID);
			WorldPosition currentHighlightedPosition = Presentation.PresentationCursorController.CurrentHighlightedPosition;
			Snapshots.TerraformationPlacementCursorSnapshot.Start(empireIndex, settlementGUID, this.ConstructibleDefinitionName, currentHighlightedPosition);
			Snapshots.TerraformationPlacementCursorSnapshot.PresentationDataChanged += OnPresentationDataChanged;
			Presentation.PresentationFimsController.StartDistrictPlacementFims(settlementGUID);
			Presentation.PresentationFrontiersController.OnSettlementLockedByCursor(settlementGUID);
			// The service is fetched once and reused across later activations; if it is missing or
			// not loaded, no layer is bound and debug drawing stays off for this activation.
			if (this.terrainDebuggingService == null)
			{
				this.terrainDebuggingService = Cyrotor.Graphics.RenderContextAccess.GetInstance<TerrainDebuggingService>();
			}
			if (this.terrainDebuggingService != null && this.terrainDebuggingService.Loaded)
			{
				debugLayerId = this.terrainDebuggingService.BindDebugLayer(this.debugLayerName);
				this.terrainDebuggingService.DisplayDebugLayer(debugLayerId);
			}
			base.Activate(settlementGUID);
		}

		public override void Deactivate()
		{
			Presentation.PresentationFrontiersController.OnSettlementUnlockedByCursor();
			Presentation.PresentationFimsController.StopDistrictPlacementFIMS();
			Snapshots.AffinityPanelSnapshot.SelectSettlement(SimulationEntityGUID.Zero);
			Snapshots.SettlementCursorSnapshot.Stop();
			Snapshots.TerraformationPlacementCursorSnapshot.Stop();
			// Unsubscribed here to match Activate; without it each reactivation would add another
			// handler.
			Snapshots.TerraformationPlacementCursorSnapshot.PresentationDataChanged -= OnPresentationDataChanged;
			if (debugLayerId >= 0 && this.terrainDebuggingService != null && this.terrainDebuggingService.Loaded)
			{
				this.terrainDebuggingService.ClearHexagons(debugLayerId);
				this.terrainDebuggingService.UnbindDebugLayer(debugLayerId);
				// Reset so OnPresentationDataChanged stops drawing until the next Activate binds a
				// layer again.
				debugLayerId = -1;
			}
			base.Deactivate();
		}

		private TerrainDebuggingService terrainDebuggingService;

		protected override void ActivateTutorialDomain()
		{
			Presentation.PresentationTutorialController.SetCursorDomain(TutorialDomain.CitySelection, this.settlementGUID);
		}

		protected override void OnPresentationDataChanged()
		{
			// The snapshot may carry data for another settlement; such updates are ignored
			// entirely, including the base handler.
			if (Snapshots.TerraformationPlacementCursorSnapshot.PresentationData.EntityGUID != this.settlementGUID)
			{
				return;
			}
			base.OnPresentationDataChanged();
			if (debugLayerId >= 0)
			{
				OffsetCoords offsetCoords = this.currentPosition.ToHexagonOffsetCoords();
				// Cleared first so only the current hex stays highlighted after the cursor moves.
				terrainDebuggingService.ClearHexagons(debugLayerId);
				if (this.isCurrentPositionValid)
				{
                    terrainDebuggingService.SetHexagonColor(debugLayerId, offsetCoords, new UnityEngine.Color(0f, 1f, 0f, 0.5f));
				}
				else
				{
                    terrainDebuggingService.SetHexagonColor(debugLayerId, offsetCoords, new UnityEngine.Color(1f, 1f, 1f, 0.3f));
				}
				terrainDebuggingService.DisplayDebugLayer(debugLayerId);
			}
		}
	}
}
