/*
 * Drives the default army cursor. It tracks whether the right mouse button is held, requests
 * dynamic pathfinding feedback as the pointer moves, and on release sends the pending action. When
 * snapshot data for this army changes and the button is not held, UpdatePathFromGotoAction
 * rebuilds the army's current go-to path from the game snapshot's path nodes into
 * simulatedAStarResults and hands it to the path rendering controller. For actions that have a
 * district preview, it also places a ghost build on the path's last tile. The fields
 * lastTileIndex, lastAction and wasActionRunning cache the last ghost shown, so UpdateGhost
 * rebuilds only on change; DeactivateGhost resets them.
 */
using System;
using Cyrotor;
using Cyrotor.Graphics.Context.Thread.Main;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Fx.HgFx;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.WorldGenerator;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class ArmyCursor : BaseArmyCursor
	{
		/// <summary>
		/// Action sent with pathfinding feedback when the pointer moves while the right button is
		/// not held; the value is passed through unchanged.
		/// </summary>
		private static PathArmyAction forcedArmyActionNoButton = (PathArmyAction)78;

		/// <summary>
		/// Created on the first ActivateGhost and reused afterwards; DeactivateGhost clears and
		/// disables it but never destroys it.
		/// </summary>
		private PresentationLevelBuildComponent mouseGhostLevelBuildComponent;

		/// <summary>
		/// Reset to -1 by DeactivateGhost, so the next UpdateGhost with a real tile does not hit
		/// the unchanged-state early return.
		/// </summary>
		private int lastTileIndex;

		private PathArmyAction lastAction;

		private bool wasActionRunning;

		private HgFxAnchorComponent.RenderModeEnum lastRenderMode;

		/// <summary>
		/// Reused buffer, cleared and refilled on every UpdatePathFromGotoAction.
		/// </summary>
		private AStarResults simulatedAStarResults;

		/// <summary>
		/// True between a right press (OnDown) and its release (OnUp). While it is set, pointer
		/// moves keep the penultimate tile candidate and snapshot changes do not redraw the go-to
		/// path.
		/// </summary>
		private bool holdingDownRightMouseButton;

		private void ActivateGhost()
		{
			if ((UnityEngine.Object)mouseGhostLevelBuildComponent == (UnityEngine.Object)null)
			{
				mouseGhostLevelBuildComponent = Presentation.PresentationEntityMeshController.CreatePresentationLevelBuildComponent("ArmyCursor");
				((Component)mouseGhostLevelBuildComponent).gameObject.SetActive(true);
			}
			else
			{
				((Component)mouseGhostLevelBuildComponent).gameObject.SetActive(true);
			}
			// Resetting the seed and clearing channel 0 makes the following SetChannel start from
			// an empty channel, whether the component is new or reused.
			mouseGhostLevelBuildComponent.SetRandomSeed(0);
			mouseGhostLevelBuildComponent.ClearChannel(0);
		}

		private void DeactivateGhost()
		{
			if ((UnityEngine.Object)mouseGhostLevelBuildComponent != (UnityEngine.Object)null)
			{
				mouseGhostLevelBuildComponent.Clear();
				((Behaviour)mouseGhostLevelBuildComponent).enabled = false;
			}
			lastTileIndex = -1;
			lastAction = (PathArmyAction)0;
			wasActionRunning = false;
		}

		private void UpdateGhost(PathArmyAction pathActionFromArmyGotoType, bool isActionRunning, int tileIndex)
		{
			// Same action, tile and running state as last time means the preview is already right,
			// so repeated path redraws do not rebuild it.
			if (lastAction == pathActionFromArmyGotoType && lastTileIndex == tileIndex && wasActionRunning == isActionRunning)
			{
				return;
			}
			// Actions with no district preview hide the ghost. The cache fields are assigned only
			// after this check, so a hidden ghost keeps the reset values.
			if (!TryGetPresentationDistrictLevelBuildRequest(pathActionFromArmyGotoType, out AssetReferenceRepositoryRequest output))
			{
				DeactivateGhost();
				return;
			}
			lastAction = pathActionFromArmyGotoType;
			lastTileIndex = tileIndex;
			wasActionRunning = isActionRunning;
			// Also covers a ghost that DeactivateGhost only disabled.
			if ((UnityEngine.Object)mouseGhostLevelBuildComponent == (UnityEngine.Object)null || !((Behaviour)mouseGhostLevelBuildComponent).enabled)
			{
				ActivateGhost();
			}
			mouseGhostLevelBuildComponent.WorldPosition = new WorldPosition(tileIndex);
			// A running action draws in Back mode; an action whose go-to status marks it as not
			// running draws in Queued mode.
			lastRenderMode = (isActionRunning ? HgFxAnchorComponent.RenderModeEnum.Back : HgFxAnchorComponent.RenderModeEnum.Queued);
			output.EventName = HgFxAnchorComponent.EventNameEnum.Destroy;
			mouseGhostLevelBuildComponent.SetChannel(0, ref output, lastRenderMode, false);
			if (!((Behaviour)mouseGhostLevelBuildComponent).enabled)
			{
				((Behaviour)mouseGhostLevelBuildComponent).enabled = true;
			}
		}

		/// <summary>
		/// Only (PathArmyAction)16 and (PathArmyAction)32 have a preview, using the camp and city
		/// center district definitions. Every other action returns false with a default request.
		/// The request is built from the local empire's building visual affinity and era index.
		/// </summary>
		private bool TryGetPresentationDistrictLevelBuildRequest(PathArmyAction pathArmyAction, out AssetReferenceRepositoryRequest output)
		{
			StaticString districtDefinitionName = StaticString.Empty;
			switch (pathArmyAction)
			{
			default:
				output = default(AssetReferenceRepositoryRequest);
				return false;
			case (PathArmyAction)16:
				districtDefinitionName = PresentationDistrict.CampDistrictDefinition;
				break;
			case (PathArmyAction)32:
				districtDefinitionName = PresentationDistrict.CityCenterDistrictDefinition;
				break;
			}
			StaticString visualAffinityName = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.BuildingVisualAffinityDefinitionName;
			int eraIndex = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EraIndex;
			output = AssetReferenceRepositoryRequestHelper.CreateAssetReferenceRepositoryRequest(ref districtDefinitionName, ref visualAffinityName, eraIndex, 0f);
			return true;
		}

		public override void Back()
		{
			Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
		}

		/// <summary>
		/// Right clicks are ignored here because right-button orders go through OnDown and OnUp. A
		/// left click on nothing, or on an entity PresentationUtils says to ignore, leaves through
		/// Back; otherwise the first target under the mouse is selected. Other buttons do nothing.
		/// </summary>
		public override void OnClick(MouseButton mouseButton)
		{
			if (mouseButton == MouseButton.Right)
			{
				return;
			}
			switch (mouseButton)
			{
			case MouseButton.Left:
			{
				PresentationEntity validEntityUnderCursor = Presentation.PresentationCursorController.GetValidEntityUnderCursor();
				bool ignoreClickedEntity = PresentationUtils.ShouldIgnoreClickedEntity(validEntityUnderCursor);
				if ((UnityEngine.Object)validEntityUnderCursor == (UnityEngine.Object)null || ignoreClickedEntity)
				{
					Back();
					break;
				}
				Presentation.PresentationCursorController.SelectFirstTargetUnderMouse();
				break;
			}
			}
		}

		public override void OnDown(MouseButton mouseButton)
		{
			if (mouseButton == MouseButton.Right)
			{
				holdingDownRightMouseButton = true;
			}
			base.OnDown(mouseButton);
			// On a right press while orders are allowed: with no targeted entity, feedback is
			// requested with action 0 and the penultimate candidate. When the target is this army
			// itself, its movement order is cancelled instead.
			if (CanSendOrder && mouseButton == MouseButton.Right)
			{
				if (!LastArmyActionParam.TargetedEntityGuid.IsValid)
				{
					AsyncRequestDynamicPathfindingFeedback((PathArmyAction)0, penultimateTileIndexCandidate);
				}
				else if (LastArmyActionParam.TargetedEntityGuid == EntityGUID)
				{
					SendCancelArmyMovementOrder();
				}
			}
		}

		public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
		{
			base.OnPositionChanged(newPosition, oldPosition);
			// Without the right button held, feedback uses forcedArmyActionNoButton and -1 as the
			// penultimate tile. While it is held, it uses action 0 and the field's penultimate
			// candidate, copied into a local of the same name.
			PathArmyAction actionToPerform = (PathArmyAction)0;
			int penultimateTileIndexCandidate = this.penultimateTileIndexCandidate;
			if (!holdingDownRightMouseButton)
			{
				penultimateTileIndexCandidate = -1;
				actionToPerform = forcedArmyActionNoButton;
			}
			if (CanSendOrder)
			{
				AsyncRequestDynamicPathfindingFeedback(actionToPerform, penultimateTileIndexCandidate);
			}
		}

		public override void OnUp(MouseButton mouseButton)
		{
			if (mouseButton == MouseButton.Right)
			{
				// The action is validated only when orders are allowed, isMouseCovered is false,
				// the target is not the army itself, and the pointer tile differs from the army's
				// tile in the cursor snapshot. Feedback stops and the flag clears on every right
				// release, whether or not an order was sent.
				if (CanSendOrder && !isMouseCovered && LastArmyActionParam.TargetedEntityGuid != EntityGUID && base.worldPosition.ToTileIndex() != Cyrotor.Mercury.Interop.Snapshots.ArmyCursorSnapshot.PresentationData.TileIndex)
				{
					ValidateCurrentAction();
				}
				StopDynamicPathfindingFeedback();
				holdingDownRightMouseButton = false;
			}
			base.OnUp(mouseButton);
		}

		protected override void ArmyActionAt_UponCompletion(RequestAsyncOperation operation)
		{
			base.ArmyActionAt_UponCompletion(operation);
			// Action 0 at the position means the go-to path is redrawn from the snapshot; any
			// other action only hides the ghost.
			if (LastArmyActionParam.ArmyActionAtPosition == (PathArmyAction)0)
			{
				UpdatePathFromGotoAction();
			}
			else
			{
				DeactivateGhost();
			}
		}

		protected override void ArmyCursorSnapshot_PresentationDataChanged()
		{
			base.ArmyCursorSnapshot_PresentationDataChanged();
			// Reacts only when the cursor snapshot is enabled and describes this cursor's army.
			if (Cyrotor.Mercury.Interop.Snapshots.ArmyCursorSnapshot.Enabled && !(base.EntityGUID != Cyrotor.Mercury.Interop.Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID))
			{
				UpdateUnitCollection();
				if (!holdingDownRightMouseButton)
				{
					UpdatePathFromGotoAction();
				}
			}
		}

		protected override void DeactivateCursor()
		{
			DeactivateGhost();
			base.DeactivateCursor();
		}

		/// <summary>
		/// With no go-to action (index &lt; 0), returns (PathArmyAction)1 as running. Otherwise the
		/// go-to status decides whether it is running and the type picks the path action. Types 6
		/// and 9 both give 32, and an unlisted type throws ArgumentOutOfRangeException.
		/// </summary>
		private void TryGetPathActionFromArmyGotoType(out PathArmyAction armyAction, out bool isActionRunning)
		{
			isActionRunning = true;
			armyAction = (PathArmyAction)1;
			int goToActionInfoIndex = Cyrotor.Mercury.Interop.Snapshots.ArmyCursorSnapshot.PresentationData.GoToActionInfoIndex;
			if (goToActionInfoIndex >= 0)
			{
				ref ArmyGoToActionInfo goToActionInfo = ref Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.ArmyGoToActionInfo.Data[goToActionInfoIndex];
				if (goToActionInfo.ActionStatus == (Interop.ActionStatus)4)
				{
					isActionRunning = false;
				}
				switch (goToActionInfo.ActionType)
				{
				default:
					throw new ArgumentOutOfRangeException();
				case (ArmyGoToActionType)0:
					armyAction = (PathArmyAction)0;
					break;
				case (ArmyGoToActionType)1:
					armyAction = (PathArmyAction)1;
					break;
				case (ArmyGoToActionType)2:
					armyAction = (PathArmyAction)2;
					break;
				case (ArmyGoToActionType)3:
					armyAction = (PathArmyAction)64;
					break;
				case (ArmyGoToActionType)8:
					armyAction = (PathArmyAction)256;
					break;
				case (ArmyGoToActionType)4:
					armyAction = (PathArmyAction)8;
					break;
				case (ArmyGoToActionType)5:
					armyAction = (PathArmyAction)16;
					break;
				case (ArmyGoToActionType)6:
					armyAction = (PathArmyAction)32;
					break;
				case (ArmyGoToActionType)7:
					armyAction = (PathArmyAction)128;
					break;
				case (ArmyGoToActionType)9:
					armyAction = (PathArmyAction)32;
					break;
				case (ArmyGoToActionType)10:
					armyAction = (PathArmyAction)4096;
					break;
				}
			}
		}

		/// <summary>
		/// Only grows the array, never shrinks it. Length 3 with UnitCount 5 gives length 5; length
		/// 6 with UnitCount 5 stays 6.
		/// </summary>
		private void UpdateUnitCollection()
		{
			if (base.UnitCount >= SelectedUnits.Length)
			{
				Array.Resize(ref SelectedUnits, base.UnitCount);
			}
		}

		private void UpdatePathFromGotoAction()
		{
			// Each guard below hides both the path and the ghost before returning, so a stale path
			// never outlives the data it came from.
			if (!Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.Enabled || !Cyrotor.Mercury.Interop.Snapshots.ArmyCursorSnapshot.Enabled || Cyrotor.Mercury.Interop.Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID != EntityGUID)
			{
				Presentation.PresentationPathfindRenderingController.HidePath();
				DeactivateGhost();
				return;
			}
			GameSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
			// Only an army of the local empire with a presentation unit shows its path.
			if ((UnityEngine.Object)SelectedPresentationArmy == (UnityEngine.Object)null || SelectedPresentationArmy.PresentationUnit == null || SelectedPresentationArmy.EmpireIndex != presentationData.LocalEmpireInfo.EmpireIndex)
			{
				Presentation.PresentationPathfindRenderingController.HidePath();
				DeactivateGhost();
				return;
			}
			int armyInfoIndex = Cyrotor.Mercury.Interop.Snapshots.ArmyCursorSnapshot.PresentationData.ArmyInfoIndex;
			if (armyInfoIndex < 0 || armyInfoIndex >= presentationData.ArmyInfo.Length)
			{
				Presentation.PresentationPathfindRenderingController.HidePath();
				DeactivateGhost();
				return;
			}
			ref ArmyInfo armyInfo = ref presentationData.ArmyInfo.Data[armyInfoIndex];
			// A negative pool index, current path node index or go-to action index each means
			// there is no live path to draw.
			if (armyInfo.PoolAllocationIndex < 0)
			{
				Presentation.PresentationPathfindRenderingController.HidePath();
				DeactivateGhost();
				return;
			}
			if (armyInfo.ArmyPathNodeCurrentIndex < 0)
			{
				Presentation.PresentationPathfindRenderingController.HidePath();
				DeactivateGhost();
				return;
			}
			if (armyInfo.GoToActionIndex < 0)
			{
				Presentation.PresentationPathfindRenderingController.HidePath();
				DeactivateGhost();
				return;
			}
			simulatedAStarResults.Clear();
			int pathNodeIndex = armyInfo.ArmyPathNodeCurrentIndex;
			ActionGUID actionGUID = presentationData.ArmyPathNode.Data[pathNodeIndex].ActionGUID;
			int loopCount = 0;
			// Walks back through PreviousPathNodeIndex to the first node carrying the current
			// node's ActionGUID, so drawing starts at the beginning of the current action's
			// segment.
			while (true)
			{
				ref ArmyPathNode pathNode = ref presentationData.ArmyPathNode.Data[pathNodeIndex];
				if (pathNode.PreviousPathNodeIndex == -1 || presentationData.ArmyPathNode.Data[pathNode.PreviousPathNodeIndex].ActionGUID != actionGUID)
				{
					break;
				}
				// Stops a cycle in the previous links: after more than 1000 steps it logs and sets
				// the index to -1, so the forward loop adds nothing and the path is hidden below.
				if (loopCount++ > 1000)
				{
					Cyrotor.Diagnostics.LogError($"Invalid path node loop. Army={armyInfo.SimulationEntityGUID}, ActionGuid={actionGUID}.");
					pathNodeIndex = -1;
					break;
				}
				pathNodeIndex = pathNode.PreviousPathNodeIndex;
			}
			// Walks forward through NextPathNodeIndex, adding every node until -1 or the first
			// node with status 2; the forward walk does not check ActionGUID.
			while (pathNodeIndex != -1)
			{
				ref ArmyPathNode pathNode = ref presentationData.ArmyPathNode.Data[pathNodeIndex];
				if (pathNode.ArmyPathNodeStatus == (ArmyPathNodeStatus)2)
				{
					break;
				}
				simulatedAStarResults.Add(pathNode.TileIndex, pathNode.PathfindResultTransitionCost, (int)pathNode.TurnToReach, pathNode.LastComputedTransition, pathNode.LastComputedDestinationFlags);
				pathNodeIndex = pathNode.NextPathNodeIndex;
			}
			// Zero or one step means there is no move to show.
			if (simulatedAStarResults.StepCount <= 1)
			{
				Presentation.PresentationPathfindRenderingController.HidePath();
				DeactivateGhost();
				return;
			}
			// The visual path is filled, then styled for the action, then updated, in that order.
			// The ghost goes on the tile of the final step.
			TryGetPathActionFromArmyGotoType(out PathArmyAction armyAction, out bool isActionRunning);
			Presentation.PresentationPathfindRenderingController.FillVisualPathForPresentationUnitMove(SelectedPresentationArmy, ref simulatedAStarResults, (PathfindType)1);
			ApplyActionToCurrentVisualPath(armyAction, ref simulatedAStarResults, isActionRunning);
			Presentation.PresentationPathfindRenderingController.UpdateVisualPath();
			UpdateGhost(armyAction, isActionRunning, simulatedAStarResults.Steps[simulatedAStarResults.StepCount - 1].TileIndex);
		}
	}
}
