/*
 * Decides which settlement's region is highlighted on the frontiers map, and drives the frontiers
 * display and territory blob effects. Four GUID fields record the settlements picked by cursor
 * lock, pin hover, the all-settlements window and the cursor position. Every change to them
 * re-runs RefreshHighlightedSettlementRegion, which picks one by priority, pushes it to the
 * territory data provider, resyncs and raises HighlightedSettlementRegionChanged. The other
 * highlight methods write the provider's fields and resync only when the value changes. DoStart
 * waits for its dependencies before subscribing to cursor and snapshot events.
 */
using System;
using System.Collections;
using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using UnityEngine;
namespace Cyrotor.Mercury.Presentation
{
	public class PresentationFrontiersController : PresentationController
	{
		/// <summary>
		/// Raised with the newly highlighted settlement, or Zero for none, and only when the choice
		/// changes.
		/// </summary>
		public event Action<SimulationEntityGUID> HighlightedSettlementRegionChanged;

		public bool FrontiersDisplayed => frontiersDisplayed;

		public void OnSettlementPinHoveredStart(SimulationEntityGUID settlementGuid)
		{
			settlementPinHovered = settlementGuid;
			RefreshHighlightedSettlementRegion();
		}

		public void OnSettlementPinHoveredStop(SimulationEntityGUID settlementGuid)
		{
			// A stop for a settlement other than the one currently hovered is ignored, so a late
			// stop can't clear a newer hover.
			if (settlementGuid == settlementPinHovered)
			{
				settlementPinHovered = SimulationEntityGUID.Zero;
				RefreshHighlightedSettlementRegion();
			}
		}

		public void OnSettlementLockedByCursor(SimulationEntityGUID settlementGuid)
		{
			settlementLockedByCursor = settlementGuid;
			RefreshHighlightedSettlementRegion();
		}

		public void OnSettlementUnlockedByCursor()
		{
			settlementLockedByCursor = SimulationEntityGUID.Zero;
			RefreshHighlightedSettlementRegion();
		}

		public void OnAllSettlementsShown(SimulationEntityGUID settlementGuid)
		{
			allSettlementWindowSelection = settlementGuid;
			RefreshHighlightedSettlementRegion();
		}

		public void OnAllSettlementsHidden()
		{
			allSettlementWindowSelection = SimulationEntityGUID.Zero;
			RefreshHighlightedSettlementRegion();
		}

		private void RefreshHighlightedSettlementRegion()
		{
			SimulationEntityGUID simulationEntityGUID = FindHighlightedRegionSettlementGuid();
			// Skipping unchanged values avoids a full territory resync on every cursor move.
			if (simulationEntityGUID != territoryDataProvider.HighlightedRegionSettlementGUID)
			{
				territoryDataProvider.HighlightedRegionSettlementGUID = simulationEntityGUID;
				territoryDataProvider.SynchronizeTerritoriesData();
				this.HighlightedSettlementRegionChanged?.Invoke(simulationEntityGUID);
			}
		}

		/// <summary>
		/// Priority order is cursor lock, then pin hover, then the all-settlements window, then the
		/// settlement under the cursor. For example, with a locked settlement and a hovered pin,
		/// the locked one wins.
		/// </summary>
		private SimulationEntityGUID FindHighlightedRegionSettlementGuid()
		{
			if (settlementLockedByCursor.IsValid)
			{
				return settlementLockedByCursor;
			}
			if (settlementPinHovered.IsValid)
			{
				return settlementPinHovered;
			}
			if (allSettlementWindowSelection.IsValid)
			{
				return allSettlementWindowSelection;
			}
			if (settlementUnderCursor.IsValid)
			{
				return settlementUnderCursor;
			}
			return SimulationEntityGUID.Zero;
		}

		private void PresentationCursorController_PositionChanged(WorldPosition oldPosition, WorldPosition newPosition)
		{
			// Recomputed on every cursor move, then filtered through the same priority as the
			// other sources.
			settlementUnderCursor = Presentation.PresentationCursorController.FindSelectableSettlement();
			RefreshHighlightedSettlementRegion();
		}

		public override IEnumerator DoStart()
		{
			OnPresentationControllerStarting();
			territoryDataProvider = GetComponentInChildren<MercuryTerritoryDataProvider>(includeInactive: true);
			frontiersRenderer = GetComponentInChildren<FrontiersRenderer>(includeInactive: true);
			// Waits frame by frame. The provider must be loaded before the renderer, blob emitter,
			// cursor controller and snapshot checks that follow.
			while (!territoryDataProvider.DependenciesResolved())
			{
				yield return null;
			}
			territoryDataProvider.LoadIFN();
			while (!frontiersRenderer.DependenciesResolved())
			{
				yield return null;
			}
			while (!FrontierBlobEmitter.DependenciesResolved(0))
			{
				yield return null;
			}
			while (Presentation.PresentationCursorController == null)
			{
				yield return null;
			}
			while (Snapshots.GameSnapshot == null)
			{
				yield return null;
			}
			// Subscriptions happen only after the cursor controller and snapshot exist, so the
			// handlers can use them.
			Presentation.PresentationCursorController.PositionChanged += PresentationCursorController_PositionChanged;
			Snapshots.GameSnapshot.PresentationDataChanged += GameSnapshot_PresentationDataChanged;
			frontiersRenderer.LoadIFN();
			frontiersRenderer.SetFrontiersOpacity(FrontiersRenderer.FrontiersLayer.InnerCore, 1f);
			frontiersBlobEmitter = new FrontierBlobEmitter(FrontiersRenderer.FrontiersLayer.InnerCore);
			// Registered only once fully set up, so other code that reaches it through
			// Presentation gets a usable controller.
			Presentation.PresentationFrontiersController = this;
			OnPresentationControllerStarted();
		}

		public override IEnumerator DoShutdown()
		{
			// Unregistered first; the null checks below cover a cursor controller or snapshot that
			// is already gone.
			Presentation.PresentationFrontiersController = null;
			OnPresentationControllerShutdown();
			if (Presentation.PresentationCursorController != null)
			{
				Presentation.PresentationCursorController.PositionChanged -= PresentationCursorController_PositionChanged;
			}
			if (Snapshots.GameSnapshot != null)
			{
				Snapshots.GameSnapshot.PresentationDataChanged -= GameSnapshot_PresentationDataChanged;
			}
			frontiersBlobEmitter?.Release();
			frontiersBlobEmitter = null;
			yield break;
		}

		public void ToggleFrontiers(FrontiersRenderer.FrontiersLayer layer)
		{
			// One flag is shared by all layers, so toggling one layer flips the state
			// FrontiersDisplayed reports for all of them.
			frontiersDisplayed = !frontiersDisplayed;
			frontiersRenderer.SetFrontiersOpacity(layer, frontiersDisplayed ? 1f : 0f);
		}

		public void StartHighlightAttachSettlementPreview(SimulationEntityGUID settlementGUID)
		{
			if (territoryDataProvider.HighlightedAttachedSettlementGUID != settlementGUID)
			{
				territoryDataProvider.HighlightedAttachedSettlementGUID = settlementGUID;
				territoryDataProvider.SynchronizeTerritoriesData();
			}
		}

		public void StopHighlightAttachSettlementPreview()
		{
			// Resyncs only when a preview was active.
			if (territoryDataProvider.HighlightedAttachedSettlementGUID != SimulationEntityGUID.Zero)
			{
				territoryDataProvider.HighlightedAttachedSettlementGUID = SimulationEntityGUID.Zero;
				territoryDataProvider.SynchronizeTerritoriesData();
			}
		}

		public void StartHighlightTerritoryIndex(short territoryIndex)
		{
			if (territoryDataProvider.HighlightedTerritoryIndex != territoryIndex)
			{
				territoryDataProvider.HighlightedTerritoryIndex = territoryIndex;
				territoryDataProvider.SynchronizeTerritoriesData();
			}
		}

		public void StopHighlightTerritoryIndex()
		{
			if (territoryDataProvider.HighlightedTerritoryIndex != -1)
			{
				territoryDataProvider.HighlightedTerritoryIndex = -1;
				territoryDataProvider.SynchronizeTerritoriesData();
			}
		}

		public void DisplayAllFrontiers(bool show)
		{
			frontiersDisplayed = show;
			frontiersRenderer.DisplayAllFrontiers(show, 0f);
		}

		/// <summary>
		/// Uses the serialized blobStepDuration field as the step duration.
		/// </summary>
		public void EmitTerritoryBlob(WorldPosition worldPosition, int territoryIndex)
		{
			frontiersBlobEmitter.EmitTerritoryBlob(worldPosition.ToHexagonOffsetCoords(), 500, blobStepDuration);
		}

		/// <summary>
		/// Same as the overload above, but the caller chooses the step duration.
		/// </summary>
		public void EmitTerritoryBlob(WorldPosition worldPosition, int territoryIndex, float blobStepDuration)
		{
			frontiersBlobEmitter.EmitTerritoryBlob(worldPosition.ToHexagonOffsetCoords(), 500, blobStepDuration);
		}

		private void GameSnapshot_PresentationDataChanged()
		{
			// Resyncs only when the territory frame differs from the last one the provider synced.
			// Empire data goes first so colors match the new territories.
			if (Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Frame != territoryDataProvider.TerritoryFrame)
			{
				territoryDataProvider.SynchronizeEmpireData();
				territoryDataProvider.SynchronizeTerritoriesData();
			}
		}

		private SimulationEntityGUID settlementUnderCursor = SimulationEntityGUID.Zero;

		private SimulationEntityGUID settlementPinHovered = SimulationEntityGUID.Zero;

		private SimulationEntityGUID allSettlementWindowSelection = SimulationEntityGUID.Zero;

		private SimulationEntityGUID settlementLockedByCursor = SimulationEntityGUID.Zero;

		[NonSerialized]
		private MercuryTerritoryDataProvider territoryDataProvider;

		[NonSerialized]
		private FrontiersRenderer frontiersRenderer;

		[NonSerialized]
		private bool frontiersDisplayed = true;

		[NonSerialized]
		private FrontierBlobEmitter frontiersBlobEmitter;

		/// <summary>
		/// Default step duration for blobs emitted without one.
		/// </summary>
		[SerializeField]
		private float blobStepDuration = 0.02f;
	}
}
