/*
 * Drives the placement of a camp or city by an army. The settle type picks an army action, which
 * in turn selects the pathfinding feedback flag and the mode the placement snapshot starts in. On
 * activation a ghost level build component is created once and reused, and the placement snapshot
 * starts at the highlighted position. Each completed army action request or snapshot change
 * redraws the ghost in a valid or invalid render mode. Snapshot changes also toggle the camp FIMS
 * and the territory highlight and refresh the valid tile feedback. Moving the cursor hides the
 * ghost, requests new feedback and sends the position to the snapshot.
 */
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Fx.HgFx;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using System;

namespace Cyrotor.Mercury.Presentation
{
	public class SettlementPlacementCursor : BaseArmyCursor
	{
		/// <summary>
		/// Camp is 0 and None shares that value, so the tests settleType == 0 below treat None and
		/// Camp alike.
		/// </summary>
		public enum SettleType
		{
			Camp,
			FirstCity,
			AdvancedCity,
			AdvancedCity_Selection,
			None = Camp
		}

		/// <summary>
		/// Kept in step with settleType through SetSettleType; the defaults, Camp and BuildCamp,
		/// already match.
		/// </summary>
		private ArmyActionType actionType = ArmyActionType.BuildCamp;
		private PresentationLevelBuildComponent mouseGhostLevelBuildComponent;
		/// <summary>
		/// Filled from the placement snapshot's valid tiles on each data change and cleared on
		/// deactivation.
		/// </summary>
		private DistrictPlacementTileFeedback tileFeedbacks = new DistrictPlacementTileFeedback(new StaticString("DistrictPlacement_ValidTileFeedbackGroup"), 5);

		/// <summary>
		/// True while the camp FIMS runs, so that DeactivateCursor and the data handler know
		/// whether StopCampFIMS is needed.
		/// </summary>
		private bool isDisplayingFIMS;

		private SettleType settleType = SettleType.Camp;
		/// <summary>
		/// Last mode set by UpdateLevelBuild; HideLevelBuild reuses it when it empties the ghost's
		/// main channel.
		/// </summary>
		private HgFxAnchorComponent.RenderModeEnum lastRenderMode;
		
		public override void Back()
		{
			// With a valid army GUID the cursor returns to that army's cursor; otherwise it
			// returns to the default cursor.
			if (this.EntityGUID.IsValid)
			{
				Presentation.PresentationCursorController.ChangeToArmyCursor(this.EntityGUID);
			}
			else
			{
				Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
			}
		}

		public SettleType GetSettleType()
		{
			return settleType;
		}

		/// <summary>
		/// Call this before activation so the snapshot starts in the matching mode; after
		/// activation it only affects later pathfinding and ghost requests.
		/// </summary>
		public void SetSettleType(SettleType settleType)
		{
			this.settleType = settleType;
			actionType = SettleTypeToArmyActionType(this.settleType);
		}

		public override void RefreshPathfindingFeedback()
		{
			// Settle_FirstCity keeps this default, while BuildCamp and SettleOrForceConnect get
			// their own flags below.
			PathArmyAction action = PathArmyAction.Flags_Settle;

			if (actionType == ArmyActionType.BuildCamp)
			{
				action = PathArmyAction.Flags_Camp;
			}
			else if (actionType == ArmyActionType.SettleOrForceConnect)
			{
				action = PathArmyAction.Flags_SettleOrForceConnect;
			}

			// No request is sent while a finger is dragging on an active touch screen.
			if (this.TouchService != null && this.TouchService.IsTouchActive && this.TouchService.IsFingerDragging)
			{
				return;
			}

			AsyncRequestDynamicPathfindingFeedback(action);
		}

		public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
		{
			// Clears the ghost before the move so the old placement is not drawn at the new tile
			// until UpdateLevelBuild runs again.
			HideLevelBuild();
			base.OnPositionChanged(newPosition, oldPosition);
			RefreshPathfindingFeedback();
			Snapshots.SettlementPlacementCursorSnapshot.UpdateDistrictPosition(newPosition);
		}

		protected AssetReferenceRepositoryRequest GetPresentationDistrictLevelBuildRequest(SettleType settleType)
		{
			// Stays Empty for any value outside the listed cases.
			StaticString districtDefinition = StaticString.Empty;
			switch (settleType)
			{
				case SettleType.Camp:
					districtDefinition = PresentationDistrict.CampDistrictDefinition;
					break;
				case SettleType.FirstCity:
				case SettleType.AdvancedCity:
				case SettleType.AdvancedCity_Selection:
					districtDefinition = PresentationDistrict.CityCenterDistrictDefinition;
					break;
			}
			// The asset also depends on the local empire's building affinity and era, so the same
			// settle type can yield different ghosts.
			StaticString affinityModifier = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.BuildingVisualAffinityDefinitionName;
			int eraIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EraIndex;
			return AssetReferenceRepositoryRequestHelper.CreateAssetReferenceRepositoryRequest(ref districtDefinition, ref affinityModifier, eraIndex);
		}
		
		protected override void ActivateCursor(SimulationEntityGUID armyGuid)
		{
			// Created only on the first activation and kept afterwards; deactivation clears and
			// disables it instead of discarding it.
			if (mouseGhostLevelBuildComponent == null)
			{
				mouseGhostLevelBuildComponent = Presentation.PresentationEntityMeshController.CreatePresentationLevelBuildComponent("SettlementPlacementCursorGhost");
				mouseGhostLevelBuildComponent.gameObject.SetActive(true);
			}
			mouseGhostLevelBuildComponent.SetRandomSeed(0);
			mouseGhostLevelBuildComponent.ClearChannel(0);

			base.ActivateCursor(armyGuid);
			// At activation only Camp, value 0, gets Flags_Camp; every other type uses
			// Flags_Settle here.
			PathArmyAction action = (settleType == 0) ? PathArmyAction.Flags_Camp : PathArmyAction.Flags_Settle;
			AsyncRequestDynamicPathfindingFeedback(action);
			Snapshots.SettlementPlacementCursorSnapshot.PresentationDataChanged += SettlementPlacementCursorSnapshot_DataChanged;

			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

			// Starts with the current actionType, the highlighted position and the army GUID taken
			// from the army cursor snapshot.
			Snapshots.SettlementPlacementCursorSnapshot.Start(empireIndex, Presentation.PresentationCursorController.CurrentHighlightedPosition, Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID, actionType);
			UpdateLevelBuild();
			// The mouse cursor window is shown for city types only.
			ShowMouseCursorWindow = (settleType != 0);
		}

        protected override void ActivateTutorialDomain()
        {
			Presentation.PresentationTutorialController.SetCursorDomain(TutorialDomain.SettlementPlacementCursor, EntityGUID);
		}

		protected override void DeactivateCursor()
		{
			// The handler is removed first so that no snapshot change can restart the FIMS or the
			// highlight during teardown.
			Snapshots.SettlementPlacementCursorSnapshot.PresentationDataChanged -= SettlementPlacementCursorSnapshot_DataChanged;
			Presentation.PresentationFimsController.StopDistrictPlacementFIMS();
			tileFeedbacks.Clear();
			Snapshots.SettlementPlacementCursorSnapshot.Stop();
			Presentation.PresentationFrontiersController.StopHighlightTerritoryIndex();
			
			if (isDisplayingFIMS)
			{
				Presentation.PresentationFimsController.StopCampFIMS();
				isDisplayingFIMS = false;
			}
			
			if (mouseGhostLevelBuildComponent != null)
			{
				mouseGhostLevelBuildComponent.Clear();
				mouseGhostLevelBuildComponent.enabled = false;
			}
			// Resets to Camp so the next activation places a camp unless SetSettleType is called
			// first.
			SetSettleType(SettleType.Camp);
			base.DeactivateCursor();
		}

		protected override void ArmyActionAt_UponCompletion(RequestAsyncOperation operation)
		{
			base.ArmyActionAt_UponCompletion(operation);
			UpdateLevelBuild();
		}

		private void UpdateLevelBuild()
		{
			// The ghost is refreshed only when the path action has no failure; otherwise it keeps
			// its previous state.
			if (LastArmyActionParam.PathArmyActionFailureFlags == PathArmyActionFailureFlags.None)
			{
				mouseGhostLevelBuildComponent.WorldPosition = Presentation.PresentationCursorController.CurrentHighlightedPosition;
				// Valid only when the first army action failure flag is None; otherwise the ghost
				// still moves but renders in invalid mode.
				bool isValid = (ArmyActionFailureFlags)LastArmyActionParam.ArmyActionFailureFlags.FirstFailureFlags == ArmyActionFailureFlags.None;
				lastRenderMode = ((isValid) ? HgFxAnchorComponent.RenderModeEnum.Valid : HgFxAnchorComponent.RenderModeEnum.Invalid);
				AssetReferenceRepositoryRequest apdLevelBuildRequest = GetPresentationDistrictLevelBuildRequest(settleType);
				apdLevelBuildRequest.EventName = HgFxAnchorComponent.EventNameEnum.SelectionCursor;
				mouseGhostLevelBuildComponent.SetChannel(0, ref apdLevelBuildRequest, lastRenderMode, false);
				if (!mouseGhostLevelBuildComponent.enabled)
				{
					mouseGhostLevelBuildComponent.enabled = true;
				}
			}
		}

		private void SettlementPlacementCursorSnapshot_DataChanged()
		{
			// Always update the level build ghost
			UpdateLevelBuild();
			// Evaluate if the territory index is valid
			short territoryIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[Presentation.PresentationCursorController.CurrentHighlightedPosition.ToTileIndex()].TerritoryIndex;
			// An Outer1 failure still counts as placeable for display; any other failure hides the
			// FIMS and the highlight.
			bool shouldShowFims = Snapshots.SettlementPlacementCursorSnapshot.PresentationData.PlacementEvaluation.SettleFailure == ArmyActionFailureFlags.None 
				|| Snapshots.SettlementPlacementCursorSnapshot.PresentationData.PlacementEvaluation.SettleFailure == ArmyActionFailureFlags.Outer1;
			// We can place this camp, highlight our frontier outline
			if (shouldShowFims)
			{
				Presentation.PresentationFrontiersController.StartHighlightTerritoryIndex(territoryIndex);
				// Then update the FIMS
				if (isDisplayingFIMS)
				{
					Presentation.PresentationFimsController.UpdateCampFIMS();
				}
				else
				{
					Presentation.PresentationFimsController.StartCampFIMS();
				}
			}
			// Hide it, otherwise
			else if (isDisplayingFIMS)
			{
				Presentation.PresentationFrontiersController.StopHighlightTerritoryIndex();
				Presentation.PresentationFimsController.StopCampFIMS();
			}
			// Stored after both branches so the next call knows whether to update the FIMS or
			// start it.
			isDisplayingFIMS = shouldShowFims;
			// Update the rendering tiles on the level build ghost
			var placementData = Snapshots.SettlementPlacementCursorSnapshot.PresentationData;
			// Tile feedback refreshes on every snapshot change, whatever the FIMS decision was.
			tileFeedbacks.UpdateWith(placementData.PlacementEvaluation.ValidTiles,
				placementData.PlacementEvaluation.ValidTileCount, placementData.PlacementEvaluation.CurrentPositionIndex, true);
		}

		private ArmyActionType SettleTypeToArmyActionType(SettleType settleType)
		{
			if (settleType == SettleType.Camp)
			{
				return ArmyActionType.BuildCamp;
			}
			if (settleType == SettleType.FirstCity)
			{
				return ArmyActionType.Settle_FirstCity;
			}
			// AdvancedCity and AdvancedCity_Selection both end here.
			return ArmyActionType.SettleOrForceConnect;
		}

		private void HideLevelBuild()
		{
			// The null GUID empties the main channel while keeping the last render mode.
			mouseGhostLevelBuildComponent.SetMainChannel(Framework.Guid.Null, lastRenderMode);
		}
	}
}
