/*
 * Drives the battle cursor while one battle unit is selected. Each hover change, unit move or unit
 * change sends an asynchronous action-at request for the highlighted tile, and its completion
 * updates path rendering, mouse cursor keys, a damage forecast, a nearby-targets request and a
 * tile highlight. Clicks turn the current action-at result into a posted sandbox order (move,
 * attack, move-and-attack or swap), and its tracked ticket plays a unit voice and reports tutorial
 * progress when done. While the unit is locked by a battle order, the cursor restores and trims
 * that order's path instead of requesting a new one. Each pending request lives in one field and
 * is cancelled before being replaced, and completions that no longer match their field are
 * dismissed.
 */
using Cyrotor.Framework.Presentation;
using Cyrotor.Graphics.Presentation;
using Cyrotor.Graphics.Rendering;
using Cyrotor.Graphics.Texture;
using Cyrotor.Mercury.Animation;
using Cyrotor.Mercury.Data.Audio;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using System;
using System.Collections.Generic;
using Cyrotor.Mercury.Game;
using Cyrotor.UI;
using UnityEngine;
using Cyrotor.Mercury.Sandbox;

namespace Cyrotor.Mercury.Presentation
{
	using Input = UnityEngine.Input;
	public class BattleUnitCursor : BattleReportCursor
	{
		/// <summary>
		/// Raised with PathResultStatus.Pending and the failure flags of each completed action-at
		/// request. It is also raised with BattleAttackFailureFlags.None whenever the hover
		/// position changes or the battle is reported as not running, so listeners drop stale
		/// failures. Because it is static, a subscriber hears every instance.
		/// </summary>
		public static event Action<PathResultStatus, BattleAttackFailureFlags> FailureFlagsChanged;

		/// <summary>
		/// Forces the following action-at requests to ask for an attack at the hovered tile. The
		/// right-button drag state and penultimate tile are reset so a leftover drag does not shape
		/// the forced request. Forced mode ends on a non-left click or release (see OnClick and
		/// OnUp) or on Deactivate.
		/// </summary>
		internal void SetAttackMode()
		{
			forcedBattleUnitActionFlags = BattleUnitActionFlags.Attack;
			forcedBattleUnitActionMode = true;
			holdingDownRightMouseButton = false;
			penultimateTileIndexCandidate = -1;
		}

		/// <summary>
		/// Same as SetAttackMode, but forces movement.
		/// </summary>
		internal void SetMovementMode()
		{
			forcedBattleUnitActionFlags = BattleUnitActionFlags.Movement;
			forcedBattleUnitActionMode = true;
			holdingDownRightMouseButton = false;
			penultimateTileIndexCandidate = -1;
		}

		/// <summary>
		/// Returns None outside forced mode, unless AskForActionAtOperation has written Attack here
		/// while a movement order locks the unit.
		/// </summary>
		internal BattleUnitActionFlags GetCurrentMode()
		{
			return forcedBattleUnitActionFlags;
		}

		/// <summary>
		/// Raised from BattleUnitActionForecast_Completed, and only for a current forecast with at
		/// least one damage result.
		/// </summary>
		public event Action<RequestBattleActionPreview> BattleActionPreviewReceived;

		public override void Update()
		{
			base.Update();
			UpdateCheats();
		}

		/// <summary>
		/// Debug keys that act only when the application accessibility is below Public. They target
		/// the selected unit or, when none is selected, the hovered target if it is a battle unit.
		/// </summary>
		private void UpdateCheats()
		{
			if (Cyrotor.Framework.Application.Version.Accessibility < Cyrotor.Framework.Accessibility.Public)
			{
				PresentationBattleUnit presentationUnit = BattleUnit ?? (base.HoveredTarget as PresentationBattleUnit);
				if (presentationUnit != null)
				{
					// int.MaxValue means no keypad direction key went down this frame. The keys
					// follow the keypad layout around 5: 8 gives 0, 9 gives 30, 6 gives 90, 3
					// gives 150 and 2 gives 180, and the left column gives the negative mirror.
					// Only the first pressed key in this chain counts.
					int flipAngle = 2147483647;
					if (Input.GetKeyDown(KeyCode.Keypad1))
					{
						flipAngle = -150;
					}
					else if (Input.GetKeyDown(KeyCode.Keypad2))
					{
						flipAngle = 180;
					}
					else if (Input.GetKeyDown(KeyCode.Keypad3))
					{
						flipAngle = 150;
					}
					else if (Input.GetKeyDown(KeyCode.Keypad4))
					{
						flipAngle = -90;
					}
					else if (Input.GetKeyDown(KeyCode.Keypad6))
					{
						flipAngle = 90;
					}
					else if (Input.GetKeyDown(KeyCode.Keypad7))
					{
						flipAngle = -30;
					}
					else if (Input.GetKeyDown(KeyCode.Keypad8))
					{
						flipAngle = 0;
					}
					else if (Input.GetKeyDown(KeyCode.Keypad9))
					{
						flipAngle = 30;
					}
					if (flipAngle != 2147483647)
					{
						// Turns the formation grid to the chosen angle with teleport behaviour,
						// then snaps every pawn to its dummy right away.
						presentationUnit.PresentationUnit.FlipPawnsGrid(flipAngle, FormationMoveBehaviour.Teleport, true, true, null, 5f);
						for (int pawnIndex = presentationUnit.PresentationUnit.Pawns.Count - 1; pawnIndex >= 0; pawnIndex--)
						{
							presentationUnit.PresentationUnit.Pawns[pawnIndex].TeleportToDummy();
						}
					}
					// Top-row digit keys set health while god mode is off. KeyCode 48 + i is digit
					// i, so pressing 7 posts a health of 7 / 10 = 0.7 and pressing 0 posts 0. Only
					// the lowest pressed digit is sent per frame, and the order is posted as the
					// local empire.
					if (!GodMode.Enabled)
					{
						for (int i = 0; i <= 9; i++)
						{
							if (Input.GetKeyDown((KeyCode)(48 + i)))
							{
								SandboxManager.PostOrder(new OrderBattleUnitSetHealth(presentationUnit.PresentationBattle.BattleGuid, (SimulationEntityGUID)presentationUnit.SimulationEntityGuid, (float)i / 10f), Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Requests the targets around the tile the unit would stand on after the current action.
		/// This runs only while the battle state lies between DeployingParticipants and
		/// ContenderRound inclusive. A request still running is cancelled first, so only the newest
		/// one reaches targetAroundFeedbacks.
		/// </summary>
		private void AskForAvailableTargetsAround(RequestBattleUnitActionAt requestBattleUnitAction)
		{
			if (battle.CurrentBattleState < PresentationBattleStatus.DeployingParticipants || battle.CurrentBattleState > PresentationBattleStatus.ContenderRound)
			{
				return;
			}
			if (currentBattleUnitAvailableTargetsAround != null)
			{
				currentBattleUnitAvailableTargetsAround.Cancel();
			}
			// The origin defaults to the unit's own tile. A pure movement uses its destination. An
			// attack whose path has more than one step uses the second-to-last step, the tile
			// reached just before the target: a 4-step path gives Steps[2]. A one-step attack path
			// keeps the unit's tile.
			int originTileIndex = BattleUnit.WorldPosition.ToTileIndex();
			if (requestBattleUnitAction.ActionFlagsAtPosition == BattleUnitActionFlags.Movement)
			{
				originTileIndex = requestBattleUnitAction.TargetTileIndex;
			}
			else if ((requestBattleUnitAction.ActionFlagsAtPosition & BattleUnitActionFlags.Attack) != 0 && requestBattleUnitAction.PathToTarget.StepCount > 1)
			{
				originTileIndex = requestBattleUnitAction.PathToTarget.Steps[requestBattleUnitAction.PathToTarget.StepCount - 2].TileIndex;
			}
			currentBattleUnitAvailableTargetsAround = Presentation.PresentationBattleReportController.GetBattleUnitAvailableTargetsAroundAsyncOperation();
			currentBattleUnitAvailableTargetsAround.Start(base.BattleGuid, BattleUnit, originTileIndex);
			currentBattleUnitAvailableTargetsAround.UponCompletion(BattleUnitAvailableTargetsAround_UponCompletion);
		}

		/// <summary>
		/// Completion of AskForAvailableTargetsAround. A result that is no longer the current
		/// operation is dismissed and also clears the shown target feedback. Otherwise the feedback
		/// is refreshed from the result's targets, with the highlighted tile and attack mode passed
		/// as false.
		/// </summary>
		private void BattleUnitAvailableTargetsAround_UponCompletion(RequestAsyncOperation operation)
		{
			if (currentBattleUnitAvailableTargetsAround != operation)
			{
				ResetAvailableTargetsAround();
				operation.Dismiss();
				return;
			}
			bool inAttackMode = false;
			int highlightedTileIndex = Presentation.PresentationCursorController.CurrentHighlightedPosition.ToTileIndex();
			RequestBattleUnitAvailableTargetsAround availableTargetsAroundRequest = currentBattleUnitAvailableTargetsAround.AvailableTargetsAroundRequest;
			targetAroundFeedbacks.Update(availableTargetsAroundRequest.AvailableTargets, availableTargetsAroundRequest.AvailableTargetCount, inAttackMode, highlightedTileIndex);
		}

		/// <summary>
		/// Removes all nearby-target feedback. Called for stale completions and by StopAllFeedbacks
		/// when hexagons are hidden.
		/// </summary>
		private void ResetAvailableTargetsAround()
		{
			targetAroundFeedbacks.Clear();
		}

		/// <summary>
		/// Main request step, called on hover, selection, unit movement, unit info change and after
		/// each presentation action. It first clears highlights, cursor keys and pending requests
		/// while keeping the path and target hexagons. It then stops for a unit the local empire
		/// neither owns nor detects.
		/// </summary>
		private void AskForActionAtOperation()
		{
			StopAllFeedbacks(false, false);
			if (!IsUnitDetectedOrOwned(BattleUnit))
			{
				return;
			}
			// Outside forced mode, each request starts with no forced flags.
			if (!forcedBattleUnitActionMode)
			{
				forcedBattleUnitActionFlags = BattleUnitActionFlags.None;
			}
			// While the unit is locked by a battle order, the path comes from that order. The path
			// is rebuilt once after it was invalidated, then cut at the unit's current position so
			// only the remaining part shows.
			if (lastBattleOrderIndex > 0)
			{
				if (!pathIsValidToDisplay)
				{
					RestorePath();
					pathIsValidToDisplay = true;
				}
				WorldPosition worldPosition = BattleUnit.WorldPosition;
				Presentation.PresentationPathfindRenderingController.CutVisualPath(worldPosition);
				ref BattleOrderInfo battleOrder = ref Snapshots.BattleReportSnapshot.PresentationData.BattleOrderInfo.Data[lastBattleOrderIndex];
				// A resolved order releases the lock here: the index goes back to -1 and the path
				// is hidden, with no request sent this time. The next trigger sends one.
				if (battleOrder.BattleOrderStatus == BattleOrderStatus.Resolved)
				{
					lastBattleOrderIndex = -1;
					Presentation.PresentationPathfindRenderingController.HidePath();
					return;
				}
				// During a movement order, Attack is forced. No branch below matches Movement, so
				// control falls through and a new request is sent with Attack forced while the
				// order's path stays shown.
				if (battleOrder.BattleOrderType == BattleOrderType.Movement)
				{
					forcedBattleUnitActionFlags = BattleUnitActionFlags.Attack;
					Presentation.PresentationPathfindRenderingController.ShowPath();
				}
				// An attack order shows its path only once it has left NotResolved. In either case
				// no new request is sent.
				if (battleOrder.BattleOrderType == BattleOrderType.Attack)
				{
					if (battleOrder.BattleOrderStatus == BattleOrderStatus.NotResolved)
					{
						Presentation.PresentationPathfindRenderingController.HidePath();
						return;
					}
					Presentation.PresentationPathfindRenderingController.ShowPath();
					return;
				}
				// For move-and-attack, a cut path of two visuals or fewer is hidden. A
				// three-visual path is also hidden when its first two points are closer than half
				// the terrain uniform scale on the XZ plane: with a scale of 10 and points 4
				// apart, 4 < 5 hides it.
				if (battleOrder.BattleOrderType == BattleOrderType.MoveAndAttack)
				{
					if (Presentation.PresentationPathfindRenderingController.VisualInfoCount <= 2)
					{
						Presentation.PresentationPathfindRenderingController.HidePath();
						return;
					}
					if (Presentation.PresentationPathfindRenderingController.VisualInfoCount == 3 && Vector2.Distance(Presentation.PresentationPathfindRenderingController.PathFindVisualInfos[0].Position.ToXZVector2(), Presentation.PresentationPathfindRenderingController.PathFindVisualInfos[1].Position.ToXZVector2()) < TerrainHexagonMath.TerrainUniformScale * 0.5f)
					{
						Presentation.PresentationPathfindRenderingController.HidePath();
						return;
					}
					Presentation.PresentationPathfindRenderingController.ShowPath();
					return;
				}
			}
			// The cursor shows RequestSent until the completion sets the final key. The request
			// carries the hovered tile, the forced flags and the penultimate tile recorded during
			// a right-button drag.
			SetMouseCursorAsRequestSent();
			currentBattleUnitActionAt = Presentation.PresentationBattleReportController.GetBattleUnitActionAtAsyncOperation();
			currentBattleUnitActionAt.Start(BattleUnit, Presentation.PresentationCursorController.CurrentHighlightedPosition.ToTileIndex(), forcedBattleUnitActionFlags, penultimateTileIndexCandidate);
			currentBattleUnitActionAt.UponCompletion(BattleUnitActionAt_UponCompletion);
		}

		/// <summary>
		/// Completion of the action-at request, which updates every other feedback. It reads the
		/// result from currentBattleUnitActionAt rather than from the operation passed in.
		/// </summary>
		private void BattleUnitActionAt_UponCompletion(RequestAsyncOperation operation)
		{
			RequestBattleUnitActionAt battleUnitActionAtRequest = currentBattleUnitActionAt.BattleUnitActionAtRequest;
			// When the battle is not running, listeners get None and nothing else is updated.
			if ((battleUnitActionAtRequest.ActionFailureFlags & BattleAttackFailureFlags.BattleNotRunning) > BattleAttackFailureFlags.None)
			{
				if (FailureFlagsChanged != null)
				{
					FailureFlagsChanged(PathResultStatus.Pending, BattleAttackFailureFlags.None);
				}
				return;
			}
			if (FailureFlagsChanged != null)
			{
				FailureFlagsChanged(PathResultStatus.Pending, battleUnitActionAtRequest.ActionFailureFlags);
			}
			// The path is drawn only while the unit's turn is not finished. An attack request
			// carrying HasEnoughReach suppresses it too, and so does any failure during
			// Deployment, which also hides the existing path.
			bool canShowPath = !BattleUnit.BattleUnitInfo.IsTurnFinished;
			if ((battleUnitActionAtRequest.ForcedActionFlagsAtPosition & BattleUnitActionFlags.Attack) != 0 && (battleUnitActionAtRequest.ActionFailureFlags & BattleAttackFailureFlags.HasEnoughReach) != 0)
			{
				canShowPath = false;
			}
			if (battle.CurrentBattleState == PresentationBattleStatus.Deployment && battleUnitActionAtRequest.ActionFailureFlags != BattleAttackFailureFlags.None)
			{
				Presentation.PresentationPathfindRenderingController.HidePath();
				canShowPath = false;
			}
			if (canShowPath)
			{
				ShowPath(battleUnitActionAtRequest);
				pathIsValidToDisplay = true;
			}
			// The same result feeds the cursor key, the forecast, the nearby-target search and the
			// next-tile highlight. The last two derive the stand tile the same way, but only
			// HighlightNextTile falls back to the unit's own tile on failure.
			SetMouseCursor(battleUnitActionAtRequest);
			AskForActionForecast(battleUnitActionAtRequest);
			AskForAvailableTargetsAround(battleUnitActionAtRequest);
			HighlightNextTile(battleUnitActionAtRequest);
		}

		/// <summary>
		/// From ContenderRound on, colours the tile the unit would occupy after a valid action on
		/// the battle debug layer, or the unit's own tile when the action fails. The tile is
		/// recorded in highlightedTileIndexes so StopAllFeedbacks clears it on the next request.
		/// </summary>
		private void HighlightNextTile(RequestBattleUnitActionAt battleUnitActionAtRequest)
		{
			if (battle.CurrentBattleState < PresentationBattleStatus.ContenderRound)
			{
				return;
			}
			int nextTileIndex = BattleUnit.WorldPosition.ToTileIndex();
			if (battleUnitActionAtRequest.ActionFailureFlags == BattleAttackFailureFlags.None)
			{
				if (battleUnitActionAtRequest.ActionFlagsAtPosition == BattleUnitActionFlags.Movement)
				{
					nextTileIndex = battleUnitActionAtRequest.TargetTileIndex;
				}
				else if ((battleUnitActionAtRequest.ActionFlagsAtPosition & BattleUnitActionFlags.Attack) != 0 && battleUnitActionAtRequest.PathToTarget.StepCount > 1)
				{
					nextTileIndex = battleUnitActionAtRequest.PathToTarget.Steps[battleUnitActionAtRequest.PathToTarget.StepCount - 2].TileIndex;
				}
			}
			terrainDebuggingService.SetHexagonColor(PresentationBattleController.DebugLayerID, nextTileIndex, Presentation.PresentationBattleReportController.BattleMoveHighlightColor);
			highlightedTileIndexes.Add(nextTileIndex);
		}

		/// <summary>
		/// Rebuilds the locking order's visual path from the unit to the order's first target tile
		/// using formation pathfinding, then restyles the last visual. Attack and move-and-attack
		/// orders get the curved dotted arrow with a ranged or melee icon and no turn index. Other
		/// orders get a straight segment showing turn 1. lastBattleOrderIndex must be a valid order
		/// index here, and an empty path leaves nothing to restyle.
		/// </summary>
		private void RestorePath()
		{
			ref BattleOrderInfo battleOrder = ref Snapshots.BattleReportSnapshot.PresentationData.BattleOrderInfo.Data[lastBattleOrderIndex];
			Presentation.PresentationPathfindRenderingController.FillVisualPathForRestore(BattleUnit, battleOrder.TargetTileIndexes[0], PathfindType.FormationMove);
			int lastVisualIndex = Presentation.PresentationPathfindRenderingController.VisualInfoCount - 1;
			if (lastVisualIndex < 0)
			{
				return;
			}
			ref PresentationPathfindRenderingController.PathfindVisualInfo lastVisualInfo = ref Presentation.PresentationPathfindRenderingController.PathFindVisualInfos[lastVisualIndex];
			if (battleOrder.BattleOrderType == BattleOrderType.Attack || battleOrder.BattleOrderType == BattleOrderType.MoveAndAttack)
			{
				lastVisualInfo.LineStyle = PresentationPathfindRenderingController.LineStyleFlags.Curved | PresentationPathfindRenderingController.LineStyleFlags.Dotted | PresentationPathfindRenderingController.LineStyleFlags.Arrow;
				lastVisualInfo.ShowTurnIndex = false;
				lastVisualInfo.TurnToReach = 1;
				if (BattleUnit.IsRangedUnit())
				{
					lastVisualInfo.IconType = PresentationPathfindRenderingController.IconType.RangedAttack;
				}
				else
				{
					lastVisualInfo.IconType = PresentationPathfindRenderingController.IconType.Attack;
				}
			}
			else
			{
				lastVisualInfo.LineStyle = PresentationPathfindRenderingController.LineStyleFlags.Straight;
				lastVisualInfo.ShowTurnIndex = true;
				lastVisualInfo.TurnToReach = 1;
				lastVisualInfo.IconType = PresentationPathfindRenderingController.IconType.None;
			}
		}

		/// <summary>
		/// Turns an action-at result into path visuals. With no path steps, an attack is drawn
		/// directly from unit to target. With steps, the formation preview is filled, its last
		/// visual is restyled for the action, and UpdateVisualPath applies the result.
		/// </summary>
		private void ShowPath(RequestBattleUnitActionAt battleUnitActionAtRequest)
		{
			AStarResults aStarResults = battleUnitActionAtRequest.PathToTarget;
			BattleUnitActionFlags actionFlagsAtPosition = battleUnitActionAtRequest.ActionFlagsAtPosition;
			bool isActionValid = battleUnitActionAtRequest.ActionFailureFlags == BattleAttackFailureFlags.None;
			// With zero steps, a valid attack draws a curved dotted arrow with a ranged or melee
			// icon. A failed attack still draws a forbidden arrow, passing the line-of-sight
			// obstruction tile, when it is ranged or the target is adjacent (tile distance 1).
			// Other failed attacks leave the renderer as it is, and a non-attack hides the path.
			// All of these branches return before UpdateVisualPath.
			if (aStarResults.StepCount == 0)
			{
				if ((actionFlagsAtPosition & BattleUnitActionFlags.Attack) != 0)
				{
					WorldPosition targetToTile = new WorldPosition(currentBattleUnitActionAt.BattleUnitActionAtRequest.TargetTileIndex);
					if (isActionValid)
					{
						if ((actionFlagsAtPosition & BattleUnitActionFlags.RangedAttack) != 0)
						{
							Presentation.PresentationPathfindRenderingController.FillVisualPathForBattleUnitAttack(BattleUnit, targetToTile, PresentationPathfindRenderingController.IconType.RangedAttack, PresentationPathfindRenderingController.LineStyleFlags.Curved | PresentationPathfindRenderingController.LineStyleFlags.Dotted | PresentationPathfindRenderingController.LineStyleFlags.Arrow, 0, -1);
							return;
						}
						Presentation.PresentationPathfindRenderingController.FillVisualPathForBattleUnitAttack(BattleUnit, targetToTile, PresentationPathfindRenderingController.IconType.Attack, PresentationPathfindRenderingController.LineStyleFlags.Curved | PresentationPathfindRenderingController.LineStyleFlags.Dotted | PresentationPathfindRenderingController.LineStyleFlags.Arrow, 0, -1);
						return;
					}
					if ((actionFlagsAtPosition & BattleUnitActionFlags.RangedAttack) != 0 || WorldPosition.GetTileIndexDistance(BattleUnit.WorldPosition.ToTileIndex(), battleUnitActionAtRequest.TargetTileIndex) == 1)
					{
						Presentation.PresentationPathfindRenderingController.FillVisualPathForBattleUnitAttack(BattleUnit, targetToTile, PresentationPathfindRenderingController.IconType.ForbiddenAttack, PresentationPathfindRenderingController.LineStyleFlags.Curved | PresentationPathfindRenderingController.LineStyleFlags.Dotted | PresentationPathfindRenderingController.LineStyleFlags.Arrow, 0, battleUnitActionAtRequest.LineOfSightObstructionTileIndex);
						return;
					}
				}
				else
				{
					Presentation.PresentationPathfindRenderingController.HidePath();
				}
				return;
			}
			Presentation.PresentationPathfindRenderingController.FillVisualPathForPreview(BattleUnit, ref aStarResults, PathfindType.FormationMove);
			int lastVisualIndex = Presentation.PresentationPathfindRenderingController.VisualInfoCount - 1;
			if (lastVisualIndex >= 0)
			{
				// For a zone-of-control result, every visual's TurnToReach is set to int.MaxValue
				// and turn numbers are hidden.
				if ((battleUnitActionAtRequest.ActionFailureFlags & BattleAttackFailureFlags.IsZocAttack) != 0)
				{
					for (int i = 0; i <= lastVisualIndex; i++)
					{
						ref PresentationPathfindRenderingController.PathfindVisualInfo visualInfo = ref Presentation.PresentationPathfindRenderingController.PathFindVisualInfos[i];
						visualInfo.TurnToReach = int.MaxValue;
						visualInfo.ShowTurnIndex = false;
					}
				}
				ref PresentationPathfindRenderingController.PathfindVisualInfo lastVisualInfo = ref Presentation.PresentationPathfindRenderingController.PathFindVisualInfos[lastVisualIndex];
				// For an attack, the last segment becomes the curved dotted arrow. A valid attack
				// gets turn 1 and a ranged or melee icon, an invalid one the forbidden icon.
				if ((actionFlagsAtPosition & BattleUnitActionFlags.Attack) != 0)
				{
					lastVisualInfo.LineStyle = PresentationPathfindRenderingController.LineStyleFlags.Curved | PresentationPathfindRenderingController.LineStyleFlags.Dotted | PresentationPathfindRenderingController.LineStyleFlags.Arrow;
					lastVisualInfo.ShowTurnIndex = false;
					if (isActionValid)
					{
						lastVisualInfo.TurnToReach = 1;
						if ((actionFlagsAtPosition & BattleUnitActionFlags.RangedAttack) != 0)
						{
							lastVisualInfo.IconType = PresentationPathfindRenderingController.IconType.RangedAttack;
						}
						else
						{
							lastVisualInfo.IconType = PresentationPathfindRenderingController.IconType.Attack;
						}
					}
					else
					{
						lastVisualInfo.IconType = PresentationPathfindRenderingController.IconType.ForbiddenAttack;
					}
				}
				else if (isActionValid)
				{
					// A valid move while the state is at or before Deployment is redrawn as a
					// teleport line, with the swap icon when the Teleport flag is set. During the
					// battle a valid move keeps the preview as filled.
					if (battle.CurrentBattleState <= PresentationBattleStatus.Deployment)
					{
						WorldPosition targetToTile = new WorldPosition(currentBattleUnitActionAt.BattleUnitActionAtRequest.TargetTileIndex);
						if ((actionFlagsAtPosition & BattleUnitActionFlags.Teleport) != 0)
						{
							Presentation.PresentationPathfindRenderingController.FillVisualPathForBattleUnitTeleport(BattleUnit, targetToTile, PresentationPathfindRenderingController.IconType.Swap, PresentationPathfindRenderingController.LineStyleFlags.Straight | PresentationPathfindRenderingController.LineStyleFlags.Curved | PresentationPathfindRenderingController.LineStyleFlags.Arrow, 0);
						}
						else
						{
							Presentation.PresentationPathfindRenderingController.FillVisualPathForBattleUnitTeleport(BattleUnit, targetToTile, PresentationPathfindRenderingController.IconType.Teleport, PresentationPathfindRenderingController.LineStyleFlags.Straight | PresentationPathfindRenderingController.LineStyleFlags.Curved | PresentationPathfindRenderingController.LineStyleFlags.Arrow, 0);
						}
					}
				}
				else
				{
					// A failed move gets a straight last segment with the forbidden-move icon.
					lastVisualInfo.LineStyle = PresentationPathfindRenderingController.LineStyleFlags.Straight;
					lastVisualInfo.IconType = PresentationPathfindRenderingController.IconType.ForbiddenMove;
				}
			}
			Presentation.PresentationPathfindRenderingController.UpdateVisualPath();
		}

		/// <summary>
		/// Posts an order for the current action-at request. It does nothing while no request is
		/// held or an order is still tracked, so the paired OnClick and OnUp calls post at most one
		/// order. A result with any failure flag only plays the invalid voice.
		/// </summary>
		private void ValidateAction()
		{
			if (currentBattleUnitActionAt == null || currentOrderTicket != null)
			{
				return;
			}
			RequestBattleUnitActionAt battleUnitActionAtRequest = currentBattleUnitActionAt.BattleUnitActionAtRequest;
			if (battleUnitActionAtRequest.ActionFailureFlags != BattleAttackFailureFlags.None)
			{
				BattleUnit.PlayUnitVoice(UnitVoiceKey.ActionInvalid);
				return;
			}
			bool isBeforeBattle = battle.CurrentBattleState <= PresentationBattleStatus.Deployment;
			BattleUnitActionFlags actionFlagsAtPosition = battleUnitActionAtRequest.ActionFlagsAtPosition;
			// Attack with movement posts a move-and-attack along the path, and attack alone posts
			// a direct attack on the target tile. Otherwise movement posts a move, and otherwise
			// teleport posts a swap with the unit on the target tile. Before the battle, move and
			// swap hide the path at once.
			if ((actionFlagsAtPosition & BattleUnitActionFlags.Attack) != 0)
			{
				if ((actionFlagsAtPosition & BattleUnitActionFlags.Movement) != 0)
				{
					OrderBattleMoveAndAttack orderBattleMoveAndAttack = new OrderBattleMoveAndAttack(BattleGuid, BattleUnitGuid, battleUnitActionAtRequest.TargetTileIndex, battleUnitActionAtRequest.PathToTarget);
					currentOrderTicket = SandboxManager.PostAndTrackOrder(orderBattleMoveAndAttack);
					currentOrderTicket.UponCompletion(OrderTicket_UponCompletion);
				}
				else
				{
					OrderBattleAttack orderBattleAttack = new OrderBattleAttack(BattleGuid, BattleUnitGuid, battleUnitActionAtRequest.TargetTileIndex);
					currentOrderTicket = SandboxManager.PostAndTrackOrder(orderBattleAttack);
					currentOrderTicket.UponCompletion(OrderTicket_UponCompletion);
				}
			}
			else if ((actionFlagsAtPosition & BattleUnitActionFlags.Movement) != 0)
			{
				OrderBattleMove orderBattleMove = new OrderBattleMove(BattleGuid, BattleUnitGuid, battleUnitActionAtRequest.PathToTarget);
				currentOrderTicket = SandboxManager.PostAndTrackOrder(orderBattleMove);
				currentOrderTicket.UponCompletion(OrderTicket_UponCompletion);
				if (isBeforeBattle)
				{
					Presentation.PresentationPathfindRenderingController.HidePath();
				}
			}
			else if ((actionFlagsAtPosition & BattleUnitActionFlags.Teleport) != 0)
			{
				PresentationBattleUnit presentationBattleUnit;
				// A swap needs a unit on the target tile. If none is found, the invalid voice
				// plays and the request is kept.
				if (!battle.Arena.TryGetUnitAt(new WorldPosition(battleUnitActionAtRequest.TargetTileIndex), out presentationBattleUnit))
				{
					BattleUnit.PlayUnitVoice(UnitVoiceKey.ActionInvalid);
					return;
				}
				OrderBattleMoveSwap orderBattleMoveSwap = new OrderBattleMoveSwap(BattleGuid, BattleUnitGuid, (SimulationEntityGUID)presentationBattleUnit.SimulationEntityGuid, battleUnitActionAtRequest.PathToTarget, battleUnitActionAtRequest.TargetSwapPath);
				currentOrderTicket = SandboxManager.PostAndTrackOrder(orderBattleMoveSwap);
				currentOrderTicket.UponCompletion(OrderTicket_UponCompletion);
				if (isBeforeBattle)
				{
					Presentation.PresentationPathfindRenderingController.HidePath();
				}
			}
			// The request is dismissed even when no flag matched and nothing was posted, so the
			// next order needs a new request.
			currentBattleUnitActionAt.Dismiss();
			currentBattleUnitActionAt = null;
			// After an order is posted, forced AI control is switched off for the local empire's
			// contender if it was on. Only the first contender of that empire is checked.
			if (currentOrderTicket != null)
			{
				int empireIndex = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
				int contenderCount = battle.Contenders.Length;
				for (int i = 0; i < contenderCount; i++)
				{
					ref PresentationBattleContender contender = ref battle.Contenders.Data[i];
					if (contender.EmpireIndex == empireIndex)
					{
						if (contender.ForceAIControl)
						{
							SandboxManager.PostOrder(new OrderBattleSetForcedAIControl(BattleGuid, empireIndex, false));
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Runs when the tracked order finishes. A successful order reports tutorial progress and
		/// plays the voice for attack, move-and-attack or move, while other identifiers such as a
		/// swap play nothing. A failed order plays the invalid voice. Clearing the ticket lets
		/// ValidateAction post again.
		/// </summary>
		private void OrderTicket_UponCompletion()
		{
			if (currentOrderTicket == null || !currentOrderTicket.IsDone)
			{
				return;
			}
			if (currentOrderTicket.IsSuccessful)
			{
				Order billet = (Order)currentOrderTicket.Billet;
				UpdateTutorialActionCompleted(billet);
				switch (billet.OrderIdentifier)
				{
				case OrderIdentifier.BattleAttack:
					BattleUnit.PlayUnitVoice(UnitVoiceKey.ActionAttack);
					break;
				case OrderIdentifier.BattleMoveAndAttack:
					BattleUnit.PlayUnitVoice(UnitVoiceKey.ActionMoveAndAttack);
					break;
				case OrderIdentifier.BattleMove:
					BattleUnit.PlayUnitVoice(UnitVoiceKey.ActionMove);
					break;
				}
			}
			else
			{
				BattleUnit.PlayUnitVoice(UnitVoiceKey.ActionInvalid);
			}
			currentOrderTicket = null;
		}

		/// <summary>
		/// Replaces whatever key was shown with RequestSent while the action-at request is pending.
		/// </summary>
		private void SetMouseCursorAsRequestSent()
		{
			ResetMouseCursor();
			mouseCursorService.AddKey(MouseCursor.Keys.RequestSent);
		}

		/// <summary>
		/// Clears all six keys, then adds exactly one. Any failure shows BattleActionInProgress
		/// when that flag is set, otherwise Forbidden. A valid attack shows RangeAttack or Attack,
		/// and every other valid action, teleport included, shows Move.
		/// </summary>
		private void SetMouseCursor(RequestBattleUnitActionAt requestBattleUnitAction)
		{
			ResetMouseCursor();
			BattleUnitActionFlags actionFlagsAtPosition = requestBattleUnitAction.ActionFlagsAtPosition;
			if (requestBattleUnitAction.ActionFailureFlags != BattleAttackFailureFlags.None)
			{
				if ((requestBattleUnitAction.ActionFailureFlags & BattleAttackFailureFlags.BattleActionInProgress) != 0)
				{
					mouseCursorService.AddKey(MouseCursor.Keys.BattleActionInProgress);
				}
				else
				{
					mouseCursorService.AddKey(MouseCursor.Keys.Forbidden);
				}
			}
			else if ((actionFlagsAtPosition & BattleUnitActionFlags.Attack) != 0)
			{
				if ((actionFlagsAtPosition & BattleUnitActionFlags.RangedAttack) != 0)
				{
					mouseCursorService.AddKey(MouseCursor.Keys.RangeAttack);
				}
				else
				{
					mouseCursorService.AddKey(MouseCursor.Keys.Attack);
				}
			}
			else
			{
				mouseCursorService.AddKey(MouseCursor.Keys.Move);
			}
		}

		/// <summary>
		/// Removes every key this cursor can add. It is skipped when no cursor service was found at
		/// construction.
		/// </summary>
		private void ResetMouseCursor()
		{
			if (mouseCursorService != null)
			{
				mouseCursorService.RemoveKey(MouseCursor.Keys.Attack);
				mouseCursorService.RemoveKey(MouseCursor.Keys.RangeAttack);
				mouseCursorService.RemoveKey(MouseCursor.Keys.Move);
				mouseCursorService.RemoveKey(MouseCursor.Keys.Forbidden);
				mouseCursorService.RemoveKey(MouseCursor.Keys.BattleActionInProgress);
				mouseCursorService.RemoveKey(MouseCursor.Keys.RequestSent);
			}
		}

		/// <summary>
		/// Cancels any running forecast, then asks for a new one only when the action is valid. The
		/// preview type combines the Attack and Movement bits of the action flags: a
		/// move-and-attack requests both, a teleport requests None. The completion and failure
		/// callbacks are the delegates cached in the constructor.
		/// </summary>
		private void AskForActionForecast(RequestBattleUnitActionAt battleUnitActionAtRequest)
		{
			if (currentForecastAsyncOperation != null)
			{
				currentForecastAsyncOperation.Cancel();
				currentForecastAsyncOperation = null;
			}
			if (battleUnitActionAtRequest.ActionFailureFlags != BattleAttackFailureFlags.None)
			{
				return;
			}
			WorldPosition targetPosition = new WorldPosition(battleUnitActionAtRequest.TargetTileIndex);
			RequestBattleActionPreview.TypeFlag typeFlag = RequestBattleActionPreview.TypeFlag.None;
			if ((battleUnitActionAtRequest.ActionFlagsAtPosition & BattleUnitActionFlags.Attack) != 0)
			{
				typeFlag |= RequestBattleActionPreview.TypeFlag.Attack;
			}
			if ((battleUnitActionAtRequest.ActionFlagsAtPosition & BattleUnitActionFlags.Movement) != 0)
			{
				typeFlag |= RequestBattleActionPreview.TypeFlag.Movement;
			}
			currentForecastAsyncOperation = Presentation.PresentationBattleReportController.GetForcastBattleUnitActionRequest();
			currentForecastAsyncOperation.Start(BattleUnit, targetPosition, battleUnitActionAtRequest.PenultimateTileIndex, typeFlag);
			currentForecastAsyncOperation.UponCompletion(forecastAsyncOperationCompleted).UponException(forecastAsyncOperationFailed);
		}

		/// <summary>
		/// Logs the exception and dismisses the operation. The field is cleared only if it still
		/// points to this operation, so a newer forecast is kept.
		/// </summary>
		private void BattleUnitActionForecast_Failed(RequestAsyncOperation requestAsyncOperation, Exception exception)
		{
			Diagnostics.LogException(exception);
			requestAsyncOperation.Dismiss();
			if (currentForecastAsyncOperation == requestAsyncOperation)
			{
				currentForecastAsyncOperation = null;
			}
		}

		/// <summary>
		/// Stale forecasts are dismissed. A current forecast with no damage results is neither
		/// raised nor dismissed and stays in the field until the next cancel. Otherwise the preview
		/// is raised, then dismissed and cleared.
		/// </summary>
		private void BattleUnitActionForecast_Completed(RequestAsyncOperation requestAsyncOperation)
		{
			if (currentForecastAsyncOperation != requestAsyncOperation)
			{
				requestAsyncOperation.Dismiss();
				return;
			}
			RequestBattleActionPreview forecastRequest = currentForecastAsyncOperation.ForecastRequest;
			if (forecastRequest.DamageResultsCount == 0)
			{
				return;
			}
			if (this.BattleActionPreviewReceived != null)
			{
				this.BattleActionPreviewReceived(forecastRequest);
			}
			currentForecastAsyncOperation.Dismiss();
			currentForecastAsyncOperation = null;
		}

		/// <summary>
		/// Raised with the battle and unit GUIDs after a different unit has been selected.
		/// </summary>
		public event Action<SimulationEntityGUID, SimulationEntityGUID> SelectedBattleUnitChanged;

		/// <summary>
		/// Raised on every info change of the selected unit, before the locking order is checked.
		/// </summary>
		public event Action SelectedBattleUnitRefreshed;

		/// <summary>
		/// Caches the forecast callbacks and looks up the terrain debugging service and the mouse
		/// cursor service once, for the cursor's lifetime.
		/// </summary>
		public BattleUnitCursor()
		{
			forecastAsyncOperationCompleted = BattleUnitActionForecast_Completed;
			forecastAsyncOperationFailed = BattleUnitActionForecast_Failed;
			terrainDebuggingService = Cyrotor.Graphics.RenderContextAccess.GetInstance<TerrainDebuggingService>(0);
			mouseCursorService = Cyrotor.Framework.Services.GetService<IMouseCursorService>();
		}

		/// <summary>
		/// Activation by battle GUID alone is refused. A unit is selected through
		/// ChangeSelectedBattleUnit, which calls the Activate overload that takes a unit.
		/// </summary>
		public override void Activate(SimulationEntityGUID battleGuid)
		{
			throw new InvalidOperationException("Use Cyrotor.Mercury.Presentation.PresentationCursorController.ChangeToBattleReportUnitCursor() instead.");
		}

		/// <summary>
		/// Clears all feedback, including path and hexagons, and cancels any tracked order. It then
		/// deselects and unhooks the unit and resets the selection state to idle (zero GUID, no
		/// locking order, invalid path, no forced mode) before the base deactivation.
		/// </summary>
		public override void Deactivate()
		{
			StopAllFeedbacks(true, true);
			if (currentOrderTicket != null)
			{
				currentOrderTicket.Cancel();
				currentOrderTicket = null;
			}
			if (BattleUnit != null && BattleUnit.PresentationUnit != null)
			{
				BattleUnit.PresentationEntityFeedback.SetSelected(false, PresentationEntityFeedback.ActivationFlags.Presentation);
				BattleUnit.PositionChanged -= BattleUnit_PositionChanged;
				BattleUnit.BattleUnitInfoChanged -= BattleUnit_BattleUnitInfoChanged;
				BattleUnit = null;
			}
			BattleUnitGuid = SimulationEntityGUID.Zero;
			lastBattleOrderIndex = -1;
			pathIsValidToDisplay = false;
			forcedBattleUnitActionFlags = BattleUnitActionFlags.None;
			forcedBattleUnitActionMode = false;
			base.Deactivate();
		}

		/// <summary>
		/// Leaves unit selection. It returns to the battle report cursor for the same battle while
		/// selection is allowed, otherwise to the default cursor.
		/// </summary>
		public override void Back()
		{
			if (!battle.IsBattleStateValidForSelection)
			{
				Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
				return;
			}
			Presentation.PresentationCursorController.ChangeToBattleReportCursor(base.BattleGuid);
		}

		/// <summary>
		/// In forced mode, a left click validates and stops if the order is now pending. Any other
		/// button leaves forced mode, clears the drag and requests again. Outside forced mode a
		/// right click validates. Remaining clicks go to the base handler.
		/// </summary>
		public override void OnClick(MouseButton mouseButton)
		{
			if (forcedBattleUnitActionMode)
			{
				if (mouseButton == MouseButton.Left)
				{
					ValidateAction();
					if (currentOrderTicket != null && currentOrderTicket.Status == Cyrotor.AsyncStatus.Pending)
					{
						return;
					}
				}
				else
				{
					forcedBattleUnitActionFlags = BattleUnitActionFlags.None;
					forcedBattleUnitActionMode = false;
					holdingDownRightMouseButton = false;
					penultimateTileIndexCandidate = -1;
					AskForActionAtOperation();
					return;
				}
			}
			else if (mouseButton == MouseButton.Right)
			{
				ValidateAction();
				return;
			}
			base.OnClick(mouseButton);
		}

		/// <summary>
		/// A right-button drag starts only when no action is forced. OnPositionChanged then records
		/// the tile the cursor came from.
		/// </summary>
		public override void OnDown(MouseButton mouseButton)
		{
			base.OnDown(mouseButton);
			if (forcedBattleUnitActionFlags == BattleUnitActionFlags.None && mouseButton == MouseButton.Right)
			{
				holdingDownRightMouseButton = true;
			}
		}

		/// <summary>
		/// A right release ends the drag. As in OnClick, a release validates with left in forced
		/// mode and with right outside it, and a non-left release leaves forced mode.
		/// ValidateAction stops once an order is tracked or its request is gone, so a click and its
		/// release do not post twice.
		/// </summary>
		public override void OnUp(MouseButton mouseButton)
		{
			base.OnUp(mouseButton);
			if (mouseButton == MouseButton.Right)
			{
				holdingDownRightMouseButton = false;
				penultimateTileIndexCandidate = -1;
			}
			if (forcedBattleUnitActionMode)
			{
				if (mouseButton == MouseButton.Left)
				{
					ValidateAction();
				}
				else
				{
					forcedBattleUnitActionFlags = BattleUnitActionFlags.None;
					forcedBattleUnitActionMode = false;
					AskForActionAtOperation();
				}
			}
			else if (mouseButton == MouseButton.Right)
			{
				ValidateAction();
			}
		}

		/// <summary>
		/// While the right button is held, the tile just left becomes the penultimate tile
		/// candidate if it lies in the arena. Dragging from tile A onto tile B therefore sends B
		/// with candidate A. Listeners are then cleared and a new request is sent.
		/// </summary>
		public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
		{
			base.OnPositionChanged(newPosition, oldPosition);
			if (holdingDownRightMouseButton && battle.Arena.Contains(oldPosition))
			{
				penultimateTileIndexCandidate = oldPosition.ToTileIndex();
			}
			else
			{
				penultimateTileIndexCandidate = -1;
			}
			if (FailureFlagsChanged != null)
			{
				FailureFlagsChanged(PathResultStatus.Pending, BattleAttackFailureFlags.None);
			}
			AskForActionAtOperation();
		}

		/// <summary>
		/// Does nothing when the same unit in the same battle is already selected. Otherwise any
		/// current selection (valid battle GUID) is deactivated first, so its events are unhooked
		/// before the new unit is hooked.
		/// </summary>
		internal void ChangeSelectedBattleUnit(PresentationBattleUnit presentationBattleUnit)
		{
			if (!(BattleGuid == presentationBattleUnit.PresentationBattle.BattleGuid) || !(BattleUnitGuid == (SimulationEntityGUID)presentationBattleUnit.SimulationEntityGuid))
			{
				if (BattleGuid.IsValid)
				{
					Deactivate();
				}
				Activate(presentationBattleUnit);
				if (this.SelectedBattleUnitChanged != null)
				{
					this.SelectedBattleUnitChanged(BattleGuid, BattleUnitGuid);
				}
			}
		}

		/// <summary>
		/// The GUID, unit and event handlers are set before SpecificActivate and the first request.
		/// lastBattleOrderIndex takes the unit's locking order so AskForActionAtOperation can
		/// restore its path. battleChanged is taken before SpecificActivate runs, and it triggers
		/// OnBattleReferenceChanged at the end.
		/// </summary>
		protected void Activate(PresentationBattleUnit presentationBattleUnit)
		{
			BattleUnitGuid = (SimulationEntityGUID)presentationBattleUnit.SimulationEntityGuid;
			bool battleChanged = BattleGuid != presentationBattleUnit.PresentationBattle.BattleGuid;
			BattleUnit = presentationBattleUnit;
			BattleUnit.PositionChanged += BattleUnit_PositionChanged;
			BattleUnit.BattleUnitInfoChanged += BattleUnit_BattleUnitInfoChanged;
			lastBattleOrderIndex = BattleUnit.BattleUnitInfo.LockedByBattleOrderIndex;
			if (IsUnitDetectedOrOwned(BattleUnit))
			{
				BattleUnit.PresentationEntityFeedback.SetSelected(true, PresentationEntityFeedback.ActivationFlags.Presentation);
			}
			SpecificActivate(presentationBattleUnit.PresentationBattle.BattleGuid, false);
			AskForActionAtOperation();
			BattleArenaSelectedFeedback(false);
			BattleArenaSelectedFeedback(true);
			ChangeSelectedBattleContender(BattleUnit.EmpireIndex);
			if (battleChanged)
			{
				OnBattleReferenceChanged();
			}
		}

		/// <summary>
		/// After each executed presentation action, a dead selected unit drops the selection
		/// through Back. Otherwise the action-at request is refreshed before the base handler runs.
		/// </summary>
		protected override void PresentationActionExecuted(PresentationBattle presentationBattleReport)
		{
			if (BattleUnit.BattleUnitInfo.IsDead)
			{
				Back();
				return;
			}
			AskForActionAtOperation();
			base.PresentationActionExecuted(presentationBattleReport);
		}

		/// <summary>
		/// A target is returned only on a visible tile. If this unit can target units, the target
		/// is a unit of another empire, or any unit during Deployment, that is owned or detected.
		/// Failing that, a breach unit gets an attackable district whose battle group role differs
		/// from its own.
		/// </summary>
		protected override IPresentationBattleEntityAttackable GetHoveredTarget(WorldPosition newPosition)
		{
			if (!Presentation.PresentationVisibilityController.IsTileVisible(newPosition))
			{
				return null;
			}
			if (BattleUnit.CanTargetUnits())
			{
				PresentationBattleUnit presentationBattleUnit = null;
				if (battle.Arena.TryGetUnitAt(newPosition, out presentationBattleUnit))
				{
					if (presentationBattleUnit.EmpireIndex != BattleUnit.EmpireIndex || battle.CurrentBattleState == PresentationBattleStatus.Deployment)
					{
						if (IsUnitDetectedOrOwned(presentationBattleUnit))
						{
							return presentationBattleUnit;
						}
					}
				}
			}
			if (BattleUnit.IsBreachUnit())
			{
				PresentationDistrict districtAtPosition = Presentation.PresentationEntityFactoryController.GetDistrictAtPosition(newPosition);
				if (districtAtPosition != null && districtAtPosition.IsAttackable() && districtAtPosition.BattleGroupRole != BattleUnit.BattleGroupRole)
				{
					return districtAtPosition;
				}
			}
			return null;
		}

		/// <summary>
		/// Own units always count. Other units need a visible tile, and stealth units also need
		/// that tile detected. The position is read from BattleUnitInfo.
		/// </summary>
		private static bool IsUnitDetectedOrOwned(PresentationBattleUnit unit)
		{
			int empireIndex = Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			if (unit.EmpireIndex == empireIndex)
			{
				return true;
			}
			WorldPosition worldPosition = unit.BattleUnitInfo.WorldPosition;
			if (!Presentation.PresentationVisibilityController.IsTileVisible(worldPosition))
			{
				return false;
			}
			if (!unit.BattleUnitInfo.IsStealth)
			{
				return true;
			}
			if (Presentation.PresentationVisibilityController.IsTileDetected(worldPosition))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Maps a successful order to tutorial actions: a swap or move reports a move, an attack
		/// reports an attack, and a move-and-attack reports both. Any other order, or one whose
		/// battle GUID is not valid, reports nothing. The callback passes the cursor's battle GUID,
		/// not the order's.
		/// </summary>
		private void UpdateTutorialActionCompleted(Cyrotor.Mercury.Interop.Order completedOrder)
		{
			bool reportsMove = false;
			bool reportsAttack = false;
			SimulationEntityGUID simulationEntityGUID = SimulationEntityGUID.Zero;
			OrderBattleMoveSwap orderBattleMoveSwap = completedOrder as OrderBattleMoveSwap;
			if (orderBattleMoveSwap != null)
			{
				simulationEntityGUID = orderBattleMoveSwap.BattleGUID;
				reportsMove = true;
			}
			else
			{
				OrderBattleMove orderBattleMove = completedOrder as OrderBattleMove;
				if (orderBattleMove != null)
				{
					simulationEntityGUID = orderBattleMove.BattleGUID;
					reportsMove = true;
				}
				else
				{
					OrderBattleAttack orderBattleAttack = completedOrder as OrderBattleAttack;
					if (orderBattleAttack != null)
					{
						simulationEntityGUID = orderBattleAttack.BattleGUID;
						reportsAttack = true;
					}
					else
					{
						OrderBattleMoveAndAttack orderBattleMoveAndAttack = completedOrder as OrderBattleMoveAndAttack;
						if (orderBattleMoveAndAttack != null)
						{
							simulationEntityGUID = orderBattleMoveAndAttack.BattleGUID;
							reportsMove = true;
							reportsAttack = true;
						}
					}
				}
			}
			if (!simulationEntityGUID.IsValid)
			{
				return;
			}
			if (reportsMove)
			{
				Presentation.PresentationTutorialController?.OnCompletionActionCallback(TutorialCompletionActionType.OrderBattleMove, base.BattleGuid, true);
			}
			if (reportsAttack)
			{
				Presentation.PresentationTutorialController?.OnCompletionActionCallback(TutorialCompletionActionType.OrderBattleAttack, base.BattleGuid, true);
			}
		}

		/// <summary>
		/// Tracks the unit's locking battle order. A new positive index replaces the old one,
		/// clears highlights, target feedback, cursor and pending requests while keeping the path,
		/// and highlights a movement order's first target tile. When the lock is gone, that
		/// highlight is cleared, the index goes back to -1 and a fresh request is sent.
		/// </summary>
		private void BattleUnit_BattleUnitInfoChanged()
		{
			if (this.SelectedBattleUnitRefreshed != null)
			{
				this.SelectedBattleUnitRefreshed();
			}
			if (BattleUnit.BattleUnitInfo.LockedByBattleOrderIndex > 0)
			{
				if (lastBattleOrderIndex != BattleUnit.BattleUnitInfo.LockedByBattleOrderIndex)
				{
					lastBattleOrderIndex = BattleUnit.BattleUnitInfo.LockedByBattleOrderIndex;
					StopAllFeedbacks(false);
					ref BattleOrderInfo battleOrder = ref Snapshots.BattleReportSnapshot.PresentationData.BattleOrderInfo.Data[lastBattleOrderIndex];
					if (battleOrder.BattleOrderType == BattleOrderType.Movement)
					{
						int targetTileIndex = battleOrder.TargetTileIndexes[0];
						terrainDebuggingService.SetHexagonColor(PresentationBattleController.DebugLayerID, targetTileIndex, Presentation.PresentationBattleReportController.BattleMoveHighlightColor);
						highlightedTileIndexes.Add(targetTileIndex);
					}
				}
			}
			else if (BattleUnit.BattleUnitInfo.LockedByBattleOrderIndex <= 0 && lastBattleOrderIndex != -1)
			{
				ref BattleOrderInfo battleOrder = ref Snapshots.BattleReportSnapshot.PresentationData.BattleOrderInfo.Data[lastBattleOrderIndex];
				if (battleOrder.BattleOrderType == BattleOrderType.Movement)
				{
					int targetTileIndex = battleOrder.TargetTileIndexes[0];
					terrainDebuggingService.ClearHexagon(PresentationBattleController.DebugLayerID, targetTileIndex);
					highlightedTileIndexes.Remove(targetTileIndex);
				}
				lastBattleOrderIndex = -1;
				AskForActionAtOperation();
			}
		}

		/// <summary>
		/// The selection feedback follows visibility as the unit moves, and every position change
		/// sends a new request.
		/// </summary>
		private void BattleUnit_PositionChanged(WorldPosition oldPosition, WorldPosition newPosition, bool isLastTile)
		{
			if (!IsUnitDetectedOrOwned(BattleUnit))
			{
				BattleUnit.PresentationEntityFeedback.SetSelected(false, PresentationEntityFeedback.ActivationFlags.Presentation);
			}
			else
			{
				BattleUnit.PresentationEntityFeedback.SetSelected(true, PresentationEntityFeedback.ActivationFlags.Presentation);
			}
			AskForActionAtOperation();
		}

		/// <summary>
		/// Clears every tile highlighted by this cursor, the cursor keys and all three pending
		/// requests (forecast, action-at and nearby targets). hidePath and hideHexagon decide
		/// whether the path and the nearby-target feedback are cleared too. highlightedTileIndexes
		/// is static, so the highlights recorded by every instance are cleared.
		/// </summary>
		private void StopAllFeedbacks(bool hidePath = true, bool hideHexagon = true)
		{
			int count = highlightedTileIndexes.Count;
			for (int i = 0; i < count; i++)
			{
				terrainDebuggingService.ClearHexagon(PresentationBattleController.DebugLayerID, highlightedTileIndexes[i]);
			}
			if (hideHexagon)
			{
				ResetAvailableTargetsAround();
			}
			highlightedTileIndexes.Clear();
			ResetMouseCursor();
			if (hidePath)
			{
				Presentation.PresentationPathfindRenderingController.HidePath();
			}
			if (currentForecastAsyncOperation != null)
			{
				currentForecastAsyncOperation.Cancel();
				currentForecastAsyncOperation = null;
			}
			if (currentBattleUnitActionAt != null)
			{
				currentBattleUnitActionAt.Cancel();
				currentBattleUnitActionAt = null;
			}
			if (currentBattleUnitAvailableTargetsAround != null)
			{
				currentBattleUnitAvailableTargetsAround.Cancel();
				currentBattleUnitAvailableTargetsAround = null;
			}
		}

		/// <summary>
		/// Pending nearby-targets request. AskForAvailableTargetsAround cancels and replaces it,
		/// and StopAllFeedbacks cancels and clears it.
		/// </summary>
		private BattleUnitAvailableTargetsAroundAsyncOperation currentBattleUnitAvailableTargetsAround;

		/// <summary>
		/// Arrow, curved and dotted: the same combination written inline for attack segments.
		/// </summary>
		private const PresentationPathfindRenderingController.LineStyleFlags AttackLineStyleFlags = PresentationPathfindRenderingController.LineStyleFlags.Arrow | PresentationPathfindRenderingController.LineStyleFlags.Curved | PresentationPathfindRenderingController.LineStyleFlags.Dotted;

		/// <summary>
		/// Arrow, curved and straight: the same combination written inline for teleport visuals.
		/// </summary>
		private const PresentationPathfindRenderingController.LineStyleFlags TeleportLineStyleFlags = PresentationPathfindRenderingController.LineStyleFlags.Arrow | PresentationPathfindRenderingController.LineStyleFlags.Curved | PresentationPathfindRenderingController.LineStyleFlags.Straight;

		/// <summary>
		/// Selected unit, null between Deactivate and Activate. Most methods dereference it without
		/// a check, so they must only run while a unit is selected.
		/// </summary>
		public PresentationBattleUnit BattleUnit;

		public SimulationEntityGUID BattleUnitGuid;

		/// <summary>
		/// Set by SetAttackMode or SetMovementMode until a non-left click or release, or
		/// Deactivate.
		/// </summary>
		private bool forcedBattleUnitActionMode;

		private BattleUnitActionFlags forcedBattleUnitActionFlags;

		/// <summary>
		/// Action-at request that ValidateAction posts from. It is null after posting or after
		/// StopAllFeedbacks.
		/// </summary>
		private BattleUnitActionAtAsyncOperation currentBattleUnitActionAt;

		/// <summary>
		/// While non-null, ValidateAction does nothing. Cleared by OrderTicket_UponCompletion or
		/// Deactivate.
		/// </summary>
		private Cyrotor.Mercury.Sandbox.PostOrderTicket currentOrderTicket;

		private BattleUnitTargetAroundFeedbacks targetAroundFeedbacks = new BattleUnitTargetAroundFeedbacks(new Cyrotor.StaticString("BattleUnitCursor_TargetAround"), 5);

		private TerrainDebuggingService terrainDebuggingService;

		private bool holdingDownRightMouseButton;

		/// <summary>
		/// Tile the cursor left during a right-button drag, or -1 when there is no drag.
		/// </summary>
		private int penultimateTileIndexCandidate;

		/// <summary>
		/// Index into BattleOrderInfo.Data of the order locking the unit, or -1 when there is none.
		/// Only values above zero are treated as a lock.
		/// </summary>
		private int lastBattleOrderIndex;

		/// <summary>
		/// False after Deactivate, so the first locked request rebuilds the path through
		/// RestorePath.
		/// </summary>
		private bool pathIsValidToDisplay;

		private IMouseCursorService mouseCursorService;

		/// <summary>
		/// Static, so the list is shared by all instances.
		/// </summary>
		private static List<int> highlightedTileIndexes = new List<int>();

		private readonly Action<RequestAsyncOperation> forecastAsyncOperationCompleted;

		private readonly Action<RequestAsyncOperation, Exception> forecastAsyncOperationFailed;

		/// <summary>
		/// Pending forecast, cancelled on each new request and by StopAllFeedbacks.
		/// </summary>
		private BattleUnitActionForecastAsyncOperation currentForecastAsyncOperation;
	}
}
