/*
 * Runs the cursor for cleaning a ruin from a settlement. Activate starts the settlement and clean
 * ruin snapshots, selects the settlement in the affinity panel, starts placement FIMS and locks
 * the settlement's frontiers, and Deactivate undoes each of these. The clean ruin snapshot drives
 * the cursor through its PresentationDataChanged event, which is subscribed on activation and
 * removed on deactivation. When the terrain debugging service is loaded, a debug layer also paints
 * the hovered hexagon, green when the position is valid and pale white otherwise.
 */
using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Fx.HgFx;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	/// <summary>
	/// Cursor used when the player has chosen to clean a ruin.
	/// </summary>
	public class CleanRuinPlacementCursor : ConstructiblePlacementCursor<PlacementEvaluation>
	{
		protected override ConstructiblePlacementCursorSnapshot<PlacementEvaluation> PlacementCursorSnapshot
		{
			get
			{
				return Snapshots.CleanRuinPlacementCursorSnapshot;
			}
		}

		public override void Activate(SimulationEntityGUID settlementGUID)
		{
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			Snapshots.SettlementCursorSnapshot.Start(settlementGUID);
			Snapshots.AffinityPanelSnapshot.SelectSettlement(settlementGUID);
			WorldPosition position = Presentation.PresentationCursorController.CurrentHighlightedPosition;
			Snapshots.CleanRuinPlacementCursorSnapshot.Start(empireIndex, settlementGUID, base.ConstructibleDefinitionName, position);
			// Deactivate removes this same handler, so each activation must be paired with one
			// deactivation, or the handler runs once per extra subscription.
			Snapshots.CleanRuinPlacementCursorSnapshot.PresentationDataChanged += this.OnPresentationDataChanged;
			Presentation.PresentationFimsController.StartDistrictPlacementFims(settlementGUID);
			Presentation.PresentationFrontiersController.OnSettlementLockedByCursor(settlementGUID);
			// The service is fetched once and kept across activations, and a layer is bound only
			// if the service has loaded.
			this.terrainDebuggingService = ((this.terrainDebuggingService != null) ? this.terrainDebuggingService : RenderContextAccess.GetInstance<TerrainDebuggingService>(RenderContextAccessFlags.Default));
			if (this.terrainDebuggingService != null && this.terrainDebuggingService.Loaded)
			{
				this.debugLayerId = this.terrainDebuggingService.BindDebugLayer(this.debugLayerName);
				this.terrainDebuggingService.DisplayDebugLayer(this.debugLayerId);
			}
			// Base activation runs last, after the snapshots are started and the handler is
			// subscribed.
			base.Activate(settlementGUID);
		}

		public override void Deactivate()
		{
			Presentation.PresentationFrontiersController.OnSettlementUnlockedByCursor();
			Presentation.PresentationFimsController.StopDistrictPlacementFIMS();
			Snapshots.AffinityPanelSnapshot.SelectSettlement(SimulationEntityGUID.Zero);
			Snapshots.SettlementCursorSnapshot.Stop();
			Snapshots.CleanRuinPlacementCursorSnapshot.Stop();
			Snapshots.CleanRuinPlacementCursorSnapshot.PresentationDataChanged -= this.OnPresentationDataChanged;
			// debugLayerId stays -1 when no layer was bound, so the layer is cleared and unbound
			// only if Activate bound one, then reset to -1.
			if (this.debugLayerId >= 0 && this.terrainDebuggingService != null && this.terrainDebuggingService.Loaded)
			{
				this.terrainDebuggingService.ClearHexagons(this.debugLayerId);
				this.terrainDebuggingService.UnbindDebugLayer(this.debugLayerId);
				this.debugLayerId = -1;
			}
			base.Deactivate();
		}

		protected override void ActivateTutorialDomain()
		{
			Presentation.PresentationTutorialController.SetCursorDomain(Cyrotor.Mercury.Data.Tutorial.TutorialDomain.ConstructionMode, this.settlementGUID);
		}

		protected override StaticString GetConstructibleDefinitionName()
		{
			return CleanRuinPlacementCursor.constructionActionCleanRuinName;
		}

		protected override void OnPresentationDataChanged()
		{
			// The snapshot can report data for another settlement, and such updates are ignored.
			if (Snapshots.CleanRuinPlacementCursorSnapshot.PresentationData.EntityGUID != this.settlementGUID)
			{
				return;
			}
			base.OnPresentationDataChanged();
			// The debug hexagon is redrawn on every matching update, even when the base method
			// returned early because the position did not change.
			if (this.debugLayerId >= 0)
			{
				OffsetCoords hexagonOffsetPosition = this.currentPosition.ToHexagonOffsetCoords();
				this.terrainDebuggingService.ClearHexagons(this.debugLayerId);
				if (this.isCurrentPositionValid)
				{
					// Valid positions are painted green at half opacity, invalid ones white at 0.3
					// opacity.
					this.terrainDebuggingService.SetHexagonColor(this.debugLayerId, hexagonOffsetPosition, new Color(0f, 1f, 0f, 0.5f));
				}
				else
				{
					this.terrainDebuggingService.SetHexagonColor(this.debugLayerId, hexagonOffsetPosition, new Color(1f, 1f, 1f, 0.3f));
				}
				this.terrainDebuggingService.DisplayDebugLayer(this.debugLayerId);
			}
		}

		private static StaticString constructionActionCleanRuinName = new StaticString("ConstructionAction_CleanRuin");

		/// <summary>
		/// -1 means no debug layer is bound.
		/// </summary>
		private int debugLayerId = -1;

		private TerrainDebuggingService terrainDebuggingService;

		private string debugLayerName = "CleanRuinPlacementCursor";
	}
}
