/*
 * Drives the artillery bombard cursor for a selected army: it picks one attacking unit, previews
 * the strike around the hovered tile, and sends the strike order on click. Moving the cursor or a
 * snapshot change calls UpdatePreviewRequest, which cancels any pending preview, paints hover
 * tiles on the debug layer and posts a RequestBombardPreview to the sandbox. The ticket callbacks
 * copy the result into bombardPreviewInfo, draw anti-air sources and hit tiles, and raise
 * RequestBombardPreviewChanged. A left click on a target whose only tolerated failure is
 * EmpireAtWar either strikes at once or opens a declare-war modal first. After each processed
 * strike the cursor moves to the next eligible unit, or goes back when none is left.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using static Cyrotor.Diagnostics;
using Cyrotor.Framework;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Audio;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	using static Cyrotor.Mercury.UI.Utils;

	public class ArmyBombardCursor : BaseArmyDamageCursor, ICursorWithBombardPreview
	{
		/// <summary>
		/// Failure bits that still allow the action. A target is valid when its flags, with these
		/// bits masked out, are None.
		/// </summary>
		public static ArmyActionFailureFlags ValidActionFailureFlags = ArmyActionFailureFlags.EmpireAtWar;

		/// <summary>
		/// Static, so all cursor instances share this one area object, and each hover re-centres it
		/// with Update.
		/// </summary>
		private static CircleWorldArea circleWorldArea = new CircleWorldArea();

		protected PresentationBattle hoveredBattle;

		/// <summary>
		/// A single request object is reused for every preview. Its fields are overwritten before
		/// each post, and its results are read back by OnDraw and OnRequestCompleted.
		/// </summary>
		protected RequestBombardPreview requestBombardPreview = new RequestBombardPreview();

		/// <summary>
		/// Non-null only while a preview is in flight. Each completion, cancel and exception
		/// callback sets it back to null.
		/// </summary>
		protected PostRequestTicket requestBombardPreviewTicket;

		protected BombardPreviewInfo bombardPreviewInfo;

		protected MessageModalWindow.Message declareWarMessage;

		private IDatabase<ConstructibleDefinition> constructibleDatabase;

		private bool feedbackEnabled;

		/// <summary>
		/// Ids for the tile feedback handled by BombardmentCursorHelper. ActivateCursor sets them
		/// to -1.
		/// </summary>
		private int[] feedbackIds = new int[7];

		/// <summary>
		/// Returned by ref, so callers through the interface read and write this same struct field
		/// rather than a copy.
		/// </summary>
		ref BombardPreviewInfo ICursorWithBombardPreview.BombardPreviewInfo => ref bombardPreviewInfo;

		/// <summary>
		/// Raised with the synchronized info when a preview completes, and with a default value
		/// when a non-empty preview is reset.
		/// </summary>
		public event Action<BombardPreviewInfo> RequestBombardPreviewChanged;

		public ArmyBombardCursor()
		{
			InitializeModal();
		}

		public void ForcePreviewRefresh()
		{
			UpdatePreviewRequest(worldPosition);
		}

		/// <summary>
		/// Cancels the previous preview before posting a new one, so only one request is tracked at
		/// a time.
		/// </summary>
		public void UpdatePreviewRequest(WorldPosition position)
		{
			DismissRequestBombardPreview();
			// Turns the position display off and back on before the hover colours are painted on
			// the same debug layer.
			DisplayPositionsDebug(false);
			DisplayPositionsDebug(true);
			bool isTarget = IsTargetAtPosition(position.ToTileIndex(), out var armyActionFailureFlags);
			// Only EmpireAtWar may remain once the mask is applied. For example, flags of exactly
			// EmpireAtWar count as valid, while any other bit makes the target invalid.
			bool isValid = (armyActionFailureFlags & ~ValidActionFailureFlags) == ArmyActionFailureFlags.None;
			InvokeFailureFlagsChanged(armyActionFailureFlags);
			if (isTarget & isValid)
			{
				Color hexagonColor = new Color(0.5f, 0.5f, 1f, 0.5f);
				// Over a battle, the highlight covers the hovered tile and the arena tiles one
				// step away from it. Elsewhere it covers the circle area, skipping invalid
				// positions and tiles that belong to a battle.
				PresentationBattle battleAt = Presentation.PresentationBattleReportController.GetBattleAt(position);
				if (battleAt != null)
				{
					List<WorldPosition> positions = battleAt.Arena.Area.Positions;
					for (int positionIndex = positions.Count - 1; positionIndex >= 0; positionIndex--)
					{
						WorldPosition arenaPosition = positions[positionIndex];
						if (arenaPosition.GetDistance(position) == 1)
						{
							terrainDebuggingService.SetHexagonColor(debugLayerID, arenaPosition.ToHexagonOffsetCoords(), hexagonColor);
						}
					}
					terrainDebuggingService.SetHexagonColor(debugLayerID, position.ToHexagonOffsetCoords(), hexagonColor);
				}
				else
				{
					circleWorldArea.Update(position);
					List<WorldPosition> circlePositions = circleWorldArea.Positions;
					for (int circleIndex = circlePositions.Count - 1; circleIndex >= 0; circleIndex--)
					{
						WorldPosition circlePosition = circlePositions[circleIndex];
						if (circlePosition.IsWorldPositionValid() && Presentation.PresentationBattleReportController.GetBattleAt(circlePosition) == null)
						{
							terrainDebuggingService.SetHexagonColor(debugLayerID, circlePosition.ToHexagonOffsetCoords(), hexagonColor);
						}
					}
				}
				hoveredBattle = battleAt;
				// The attacker list holds only the one unit chosen by TrySetNextAvailableUnit.
				SendRequestBombardPreview(base.EntityGUID, new SimulationEntityGUID[1] { base.UnitGUID }, BaseArmyDamageCursor.DamageActionType, position.ToTileIndex());
				BombardmentCursorHelper.StartOrUpdateTileFeedback(ref feedbackIds, ref feedbackEnabled, worldPosition, lastWorldPosition);
			}
			else
			{
				// Marks the stored request as failed, so OnDraw reports "Last request was invalid"
				// instead of showing stale results.
				requestBombardPreview.FailureFlags = ArmyActionFailureFlags.CannotBeLand | ArmyActionFailureFlags.CannotAttackWithoutGuns;
				BombardmentCursorHelper.StopTileFeedback(ref feedbackIds, ref feedbackEnabled);
			}
		}

		public void SendRequestBombardPreview(SimulationEntityGUID attackerCollectionGUID, SimulationEntityGUID[] attackerInvolvedUnitGUIDs, DamageActionType damageActionType, int centerTileIndex)
		{
			requestBombardPreview.AttackerCollectionGUID = attackerCollectionGUID;
			requestBombardPreview.AttackerInvolvedUnitGUIDs = attackerInvolvedUnitGUIDs;
			requestBombardPreview.DamageActionType = damageActionType;
			requestBombardPreview.CenterTileIndex = centerTileIndex;
			// The callbacks are attached after posting, and each of them clears the ticket before
			// any other work.
			requestBombardPreviewTicket = SandboxManager.PostAndTrackRequest(requestBombardPreview);
			requestBombardPreviewTicket.UponCompletion(RequestBombardPreview_UponCompletion);
			requestBombardPreviewTicket.UponCancel(RequestBombardPreview_UponCancel);
			requestBombardPreviewTicket.UponException(RequestBombardPreview_UponException);
		}

		/// <summary>
		/// With a request in flight, cancelling it leads to RequestBombardPreview_UponCancel, which
		/// resets the info. With nothing in flight, the reset happens here directly.
		/// </summary>
		public void DismissRequestBombardPreview()
		{
			if (requestBombardPreviewTicket != null)
			{
				requestBombardPreviewTicket.Cancel();
			}
			else
			{
				ResetBombardPreviewRequest();
			}
		}

		public void ResetBombardPreviewRequest()
		{
			// Resets and notifies only when the info holds a valid attacker. Repeated dismissals
			// therefore raise no more events.
			if (bombardPreviewInfo.AttackerCollectionGUID.IsValid)
			{
				bombardPreviewInfo = default(BombardPreviewInfo);
				this.RequestBombardPreviewChanged?.Invoke(bombardPreviewInfo);
			}
		}

		public override void OnClick(MouseButton mouseButton)
		{
			switch (mouseButton)
			{
			case MouseButton.Left:
			{
				// A click on a non-target does nothing. It does not report the failure flags the
				// way hovering does.
				if (!IsTargetAtPosition(worldPosition.ToTileIndex(), out var armyActionFailureFlags))
				{
					break;
				}
				InvokeFailureFlagsChanged(armyActionFailureFlags);
				// Reaching SendOrderOrOpenWarModal means any remaining flags are EmpireAtWar bits.
				// Non-None flags open the war modal.
				if ((armyActionFailureFlags & ~ValidActionFailureFlags) == ArmyActionFailureFlags.None)
				{
					SendOrderOrOpenWarModal(armyActionFailureFlags);
				}
				break;
			}
			case MouseButton.Right:
				Back();
				break;
			}
		}

		/// <summary>
		/// Debug-only IMGUI output of the last preview request. It stops early when the request
		/// failed or has no results.
		/// </summary>
		public override void OnDraw()
		{
			base.OnDraw();
			if (requestBombardPreview == null)
			{
				GUILayout.Label("No request received");
			}
			else
			{
				if (requestBombardPreview.FailureFlags != ArmyActionFailureFlags.None)
				{
					GUILayout.Label("Last request was invalid");
					return;
				}
				if (requestBombardPreview.Results == null)
				{
					GUILayout.Label("Last request has no Results");
					return;
				}
				GUILayout.Label("TileIndex: " + requestBombardPreview.CenterTileIndex);
				GUILayout.Label("Result count: " + requestBombardPreview.Results.Length);
				int resultCount = requestBombardPreview.Results.Length;
				for (int i = 0; i < resultCount; i++)
				{
					RequestBombardPreview.BombardResultPreview bombardResultPreview = requestBombardPreview.Results[i];
					GUILayout.Label($"  Result #{i}: tileIndex={bombardResultPreview.TileIndex} guid={bombardResultPreview.EntityGUID} damage={bombardResultPreview.TotalMinimumDamage}/{bombardResultPreview.TotalMaximumDamage}");
				}
			}
		}

		public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
		{
			base.OnPositionChanged(newPosition, oldPosition);
			UpdatePreviewRequest(newPosition);
		}

		protected override void DisplayPossiblePositions()
		{
			// Reads the action entry at index 19 of the snapshot, the same index used by
			// IsTargetAtPosition and TrySetNextAvailableUnit.
			ArmyActionInfo armyActionInfo = Snapshots.ArmyCursorSnapshot.PresentationData.ArmyActions[19];
			Color validColor = new Color(1f, 1f, 1f, 0.3f);
			Color invalidColor = new Color(1f, 0f, 0f, 0.5f);
			for (int targetIndex = armyActionInfo.TargetsCount - 1; targetIndex >= 0; targetIndex--)
			{
				// Targets whose flags are exactly TargetNotVisible are not painted. Every other
				// target is painted white when valid and red when not.
				if (armyActionInfo.TargetsFailureFlags[targetIndex] != ArmyActionFailureFlags.TargetNotVisible)
				{
					WorldPosition position = new WorldPosition(armyActionInfo.TargetsPositions[targetIndex]);
					bool isValid = (armyActionInfo.TargetsFailureFlags[targetIndex] & ~ValidActionFailureFlags) == ArmyActionFailureFlags.None;
					terrainDebuggingService.SetHexagonColor(debugLayerID, position.ToHexagonOffsetCoords(), isValid ? validColor : invalidColor);
				}
			}
		}

		/// <summary>
		/// Returns true only when the tile is visible and listed among the action's targets, and
		/// outputs that target's own flags. Otherwise it outputs WorldPositionNotVisible or
		/// NoValidTarget and returns false.
		/// </summary>
		protected bool IsTargetAtPosition(int tileIndex, out ArmyActionFailureFlags armyActionFailureFlags)
		{
			ArmyActionInfo armyActionInfo = Snapshots.ArmyCursorSnapshot.PresentationData.ArmyActions[19];
			WorldPosition p = new WorldPosition(tileIndex);
			if (!Presentation.PresentationVisibilityController.IsTileVisible(p))
			{
				armyActionFailureFlags = ArmyActionFailureFlags.WorldPositionNotVisible;
				return false;
			}
			for (int targetIndex = armyActionInfo.TargetsCount - 1; targetIndex >= 0; targetIndex--)
			{
				if (armyActionInfo.TargetsPositions[targetIndex] == tileIndex)
				{
					armyActionFailureFlags = armyActionInfo.TargetsFailureFlags[targetIndex];
					return true;
				}
			}
			armyActionFailureFlags = ArmyActionFailureFlags.NoValidTarget;
			return false;
		}

		protected override void ActivateCursor(SimulationEntityGUID armyGuid)
		{
			base.ActivateCursor(armyGuid);
			constructibleDatabase = Databases.GetDatabase<ConstructibleDefinition>();
			DisplayPositionsDebug(true);
			ShowMouseCursorWindow = false;
			feedbackEnabled = false;
			// Resets the feedback state before any helper call uses it on this activation.
			int feedbackCount = feedbackIds.Length;
			for (int i = 0; i < feedbackCount; i++)
			{
				feedbackIds[i] = -1;
			}
			// Leaves the cursor at once when no unit can perform the action.
			if (!TrySetNextAvailableUnit())
			{
				Back();
			}
		}

		protected override void ArmyCursorSnapshot_PresentationDataChanged()
		{
			base.ArmyCursorSnapshot_PresentationDataChanged();
			// New snapshot data can change which units are available, so the unit is picked again
			// and the preview is refreshed.
			if (TrySetNextAvailableUnit())
			{
				UpdatePreviewRequest(worldPosition);
			}
			else
			{
				Back();
			}
		}

		protected override void DeactivateCursor()
		{
			// Cancels the pending preview and stops tile feedback before the base deactivation
			// runs.
			DismissRequestBombardPreview();
			BombardmentCursorHelper.StopTileFeedback(ref feedbackIds, ref feedbackEnabled);
			hoveredBattle = null;
			base.DeactivateCursor();
		}

		protected void OnDamageOrderCompleted()
		{
			// Plays the voice and advances only for a processed order. Any other result, or
			// finding no next unit, returns to the previous cursor.
			if (damageOrderTicket != null && damageOrderTicket.Result == PostOrderResponse.Processed)
			{
				SelectedPresentationArmy.PlayUnitVoice(UnitVoiceKey.ArtilleryStrike);
				if (TrySetNextAvailableUnit())
				{
					UpdatePreviewRequest(worldPosition);
					return;
				}
			}
			Back();
		}

		private void OnRequestCompleted()
		{
			// Draws only when the stored request has no failure bits besides the tolerated one.
			if (requestBombardPreview != null && (requestBombardPreview.FailureFlags & ~ValidActionFailureFlags) == ArmyActionFailureFlags.None)
			{
				Color damageColor = new Color(1f, 0.1f, 0.1f, 0.5f);
				for (int sourceIndex = requestBombardPreview.AntiAirSourcesCount - 1; sourceIndex >= 0; sourceIndex--)
				{
					ref RequestBombardPreview.AntiAirDefenderSource antiAirSource = ref requestBombardPreview.AntiAirSources[sourceIndex];
					WorldPosition position = new WorldPosition(antiAirSource.TileIndex);
					// Opacity is the anti-air strength divided by the attacker's strength, clamped
					// to the range 0.2 to 0.9. A ratio of 2 is drawn at 0.9 and a ratio of 0.05 at
					// 0.2.
					float opacity = (float)(antiAirSource.AntiAirCombatStrength / requestBombardPreview.AttackerCombatStrength);
					opacity = Mathf.Min(opacity, 0.9f);
					opacity = Mathf.Max(opacity, 0.2f);
					Color hexagonColor = new Color(0.5f, 0f, 1f, opacity);
					terrainDebuggingService.SetHexagonColor(debugLayerID, position.ToHexagonOffsetCoords(), hexagonColor);
				}
				for (int resultIndex = requestBombardPreview.ResultsCount - 1; resultIndex >= 0; resultIndex--)
				{
					ref RequestBombardPreview.BombardResultPreview resultPreview = ref requestBombardPreview.Results[resultIndex];
					int tileIndex = resultPreview.TileIndex;
					WorldPosition resultPosition = new WorldPosition(tileIndex);
					// Hit tiles owned by the local empire get hatching. Tiles of other empires get
					// a border in the same damage colour.
					if (resultPreview.EmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
					{
						terrainDebuggingService.SetHexagonHatchingColor(debugLayerID, resultPosition.ToHexagonOffsetCoords(), damageColor);
						terrainDebuggingService.SetHexagonHatchingWidth(debugLayerID, resultPosition.ToHexagonOffsetCoords(), 0.2f);
					}
					else
					{
						terrainDebuggingService.SetHexagonBorderColor(debugLayerID, resultPosition.ToHexagonOffsetCoords(), damageColor);
						terrainDebuggingService.SetHexagonBorderWidth(debugLayerID, resultPosition.ToHexagonOffsetCoords(), 0.2f);
					}
				}
			}
		}

		private bool TrySetNextAvailableUnit()
		{
			// Cleared first, so a failed search leaves UnitGUID at Zero.
			UnitGUID = SimulationEntityGUID.Zero;
			ArmyCursorSnapshot.Data presentationData = Snapshots.ArmyCursorSnapshot.PresentationData;
			int eligibleUnitCount = 0;
			int bestUnitIndex = -1;
			int bestLeaderPriority = -1;
			SimulationEntityGUID bestUnitGUID = SimulationEntityGUID.Zero;
			SimulationEntityGUID[] availableUnitsGUIDs = presentationData.ArmyActions[19].AvailableUnitsGUIDs;
			int availableUnitsCount = presentationData.ArmyActions[19].AvailableUnitsCount;
			if (availableUnitsCount > 0)
			{
				for (int i = 0; i < UnitCount; i++)
				{
					ref UnitInfo unitInfo = ref presentationData.UnitInfo[i];
					// A unit is eligible when the action lists it as available and, if any units
					// are selected, it is also among the selection.
					if (Array.IndexOf(availableUnitsGUIDs, unitInfo.SimulationEntityGUID, 0, availableUnitsCount) >= 0 && (SelectedUnitCount <= 0 || Array.IndexOf(SelectedUnits, unitInfo.SimulationEntityGUID, 0, SelectedUnitCount) >= 0))
					{
						eligibleUnitCount++;
						int leaderPriority = (int)unitInfo.LeaderPriority;
						// Keeps the highest LeaderPriority and breaks ties with the smaller GUID.
						// For units with priorities 2, 3 and 3 and GUIDs 5, 9 and 4, the search
						// picks GUID 4.
						if (leaderPriority >= bestLeaderPriority && (leaderPriority != bestLeaderPriority || bestUnitGUID.CompareTo(unitInfo.SimulationEntityGUID) > 0))
						{
							bestUnitIndex = i;
							bestLeaderPriority = leaderPriority;
							bestUnitGUID = unitInfo.SimulationEntityGUID;
						}
					}
				}
			}
			if (bestUnitIndex < 0)
			{
				return false;
			}
			UnitGUID = bestUnitGUID;
			BombardmentCursorHelper.ArmyBombardCursor_NextAvailableUnitChanged(eligibleUnitCount);
			return true;
		}

		private void RequestBombardPreview_UponCompletion()
		{
			requestBombardPreviewTicket = null;
			// The shared request is copied into bombardPreviewInfo before drawing and before
			// listeners are notified, so handlers see the new values.
			bombardPreviewInfo.Synchronize(requestBombardPreview);
			OnRequestCompleted();
			this.RequestBombardPreviewChanged?.Invoke(bombardPreviewInfo);
		}

		private void RequestBombardPreview_UponCancel()
		{
			requestBombardPreviewTicket = null;
			ResetBombardPreviewRequest();
		}

		private void RequestBombardPreview_UponException(Exception exception)
		{
			requestBombardPreviewTicket = null;
			Diagnostics.LogException(exception);
			ResetBombardPreviewRequest();
		}

		private bool MessageModalWindow_AcceptDeclareWarAndPostOrder()
		{
			// Declares war on the leader of the defender's diplomatic group rather than on the
			// defender itself. The strike is sent whether or not a defender is known.
			if (requestBombardPreview.DefenderEmpireIndex >= 0)
			{
				SandboxManager.PostOrder(new OrderDeclareAnyWar
				{
					OtherEmpireIndex = Snapshots.DiplomaticSnapshot.PresentationData.GetDiplomaticGroupLeaderEmpireIndex(requestBombardPreview.DefenderEmpireIndex)
				});
			}
			SendStrikeOrder();
			return true;
		}

		private void SendOrderOrOpenWarModal(ArmyActionFailureFlags failureFlags)
		{
			// Callers pass flags already reduced to tolerated bits, so any non-None value means a
			// war declaration is needed first.
			if (failureFlags != ArmyActionFailureFlags.None)
			{
				BombardmentCursorHelper.WorkingStringBuilder.AppendString(TextUtils.Localize("%ModalConfirmDeclareWarAndOrderDescription"));
				// The modal text takes the defender from bombardPreviewInfo, the last synchronized
				// preview, while the accept handler reads it from requestBombardPreview.
				int defenderEmpireIndex = bombardPreviewInfo.DefenderEmpireIndex;
				if (defenderEmpireIndex >= 0)
				{
					BaseArmyCursor.FillDeclarWarDescription(BombardmentCursorHelper.WorkingStringBuilder, defenderEmpireIndex);
				}
				declareWarMessage.Description = BombardmentCursorHelper.WorkingStringBuilder.ToString();
				// The helper's shared builder is cleared after use, so the next caller starts with
				// an empty builder.
				BombardmentCursorHelper.WorkingStringBuilder.Clear();
				MessageModalWindow.ShowMessage(ref declareWarMessage);
			}
			else
			{
				SendStrikeOrder();
			}
		}

		private void SendStrikeOrder()
		{
			// Targets the current cursor tile with the unit chosen by TrySetNextAvailableUnit.
			// OnDamageOrderCompleted then decides whether to continue or go back.
			Order order = new OrderArtilleryStrike(base.EntityGUID, base.UnitGUID, worldPosition.ToTileIndex(), BaseArmyDamageCursor.DamageActionType);
			damageOrderTicket = SandboxManager.PostAndTrackOrder(order);
			damageOrderTicket.UponCompletion(OnDamageOrderCompleted);
			SendAudioEvent(AudioEvents.BombardCursorClick);
		}

		private void InitializeModal()
		{
			// Built once in the constructor and reused for every confirmation; only Description is
			// rewritten before each show. "No" has no callback, and "Yes" runs the
			// declare-war-and-strike handler.
			declareWarMessage = new MessageModalWindow.Message
			{
				Title = "%ModalConfirmDeclareWarAndOrderTitle",
				Description = string.Empty,
				Buttons = new MessageBoxButton.Data[2]
				{
					new MessageBoxButton.Data(MessageBox.Choice.No, null, true),
					new MessageBoxButton.Data(MessageBox.Choice.Yes, MessageModalWindow_AcceptDeclareWarAndPostOrder, false)
				}
			};
		}
	}
}
