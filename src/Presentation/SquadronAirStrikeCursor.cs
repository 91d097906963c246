/*
 * A squadron's air strike cursor. Each cursor move asks the sandbox for a bombard preview through
 * a tracked request ticket. The completion, cancel or exception callback then stores or clears the
 * preview and raises RequestBombardPreviewChanged. A completed preview is painted on a terrain
 * debug layer: anti-air sources are filled and hit tiles are hatched or bordered. Sending the
 * strike goes through SendOrderOrOpenWarModal, which posts the order built by CreateOrder or first
 * asks the player to declare war.
 */
using System;
using UnityEngine;
using Cyrotor;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using static Cyrotor.Mercury.UI.Utils;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Audio;

namespace Cyrotor.Mercury.Presentation
{
	public class SquadronAirStrikeCursor : BaseSquadronDamageCursor, ICursorWithBombardPreview
	{
		/// <summary>
		/// Raised with the stored preview after a request completes, and after a reset that cleared
		/// a valid preview.
		/// </summary>
		public event Action<BombardPreviewInfo> RequestBombardPreviewChanged;

		/// <summary>
		/// Returns a reference to the field itself, so a write through it changes this cursor's
		/// stored preview.
		/// </summary>
		ref BombardPreviewInfo ICursorWithBombardPreview.BombardPreviewInfo
		{
			get { return ref bombardPreviewInfo; }
		}

		public override SquadronActionType GetSquadronActionType()
		{
			return SquadronActionType.AirStrike;
		}

		public void ForcePreviewRefresh()
		{
			UpdatePreviewRequest(worldPosition);
		}

		/// <summary>
		/// Every call refills the one shared request object, so OnDraw and the callbacks always see
		/// the latest request. Each of the three callbacks clears the ticket field before doing
		/// anything else.
		/// </summary>
		public void SendRequestBombardPreview(SimulationEntityGUID attackerCollectionGUID, SimulationEntityGUID[] attackerInvolvedUnitGUIDs, DamageActionType damageActionType, int centerTileIndex)
		{
			requestBombardPreview.AttackerCollectionGUID = attackerCollectionGUID;
			requestBombardPreview.AttackerInvolvedUnitGUIDs = attackerInvolvedUnitGUIDs;
			requestBombardPreview.DamageActionType = damageActionType;
			requestBombardPreview.CenterTileIndex = centerTileIndex;
			requestBombardPreviewTicket = SandboxManager.PostAndTrackRequest(requestBombardPreview);
			requestBombardPreviewTicket.UponCompletion(RequestBombardPreview_UponCompletion);
			requestBombardPreviewTicket.UponCancel(RequestBombardPreview_UponCancel);
			requestBombardPreviewTicket.UponException(RequestBombardPreview_UponException);
		}

		/// <summary>
		/// With no pending ticket the preview is reset at once. Otherwise the ticket is cancelled,
		/// and the registered cancel callback clears the ticket and resets the preview.
		/// </summary>
		public void DismissRequestBombardPreview()
		{
			if (requestBombardPreviewTicket == null)
			{
				ResetBombardPreviewRequest();
				return;
			}

			requestBombardPreviewTicket.Cancel();
		}

		public void ResetBombardPreviewRequest()
		{
			BombardPreviewInfo emptyBombardPreviewInfo = default(BombardPreviewInfo);
			SimulationEntityGUID emptyGUID = SimulationEntityGUID.Zero;
			SimulationEntityGUID[] emptyList = null;

			// An invalid attacker GUID means nothing is stored, so no event is raised; repeated
			// resets notify listeners only once.
			if (!bombardPreviewInfo.AttackerCollectionGUID.IsValid)
			{
				return;
			}

			bombardPreviewInfo = emptyBombardPreviewInfo;
			attackerCollectionGUID = emptyGUID;
			attackerInvolvedUnitGUIDs = emptyList;
			RequestBombardPreviewChanged?.Invoke(bombardPreviewInfo);
		}

		/// <summary>
		/// Debug view of the last request. The checks stop at the first state that leaves nothing
		/// to list.
		/// </summary>
		public override void OnDraw()
		{
			base.OnDraw();
			if (requestBombardPreview == null)
			{
				GUILayout.Label("No request received");
				return;
			}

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

			GUILayout.Label("TileIndex: "+ requestBombardPreview.CenterTileIndex);
			GUILayout.Label("Result count: " + requestBombardPreview.Results.Length);

			for (int i = 0; i < requestBombardPreview.Results.Length; i++)
			{
				RequestBombardPreview.BombardResultPreview bombardPreview = requestBombardPreview.Results[i];
				GUILayout.Label($"  Result #{i}: tileIndex={bombardPreview.TileIndex} guid={bombardPreview.EntityGUID} damage={bombardPreview.TotalMinimumDamage}/{bombardPreview.TotalMaximumDamage}");
			}
		}

		public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
		{
			base.OnPositionChanged(newPosition, oldPosition);
			UpdatePreviewRequest(newPosition);
		}

		protected override void ActivateCursor(SimulationEntityGUID squadronGuid)
		{
			base.ActivateCursor(squadronGuid);
			DisplayPositionsDebug(true);

			// Feedback starts off, and each of the seven feedback slots is set to -1 before any
			// tile feedback is started.
			feedbackEnabled = false;
			for (int i = 0, iLength = feedbackIds.Length; i < iLength; i++)
			{
				feedbackIds[i] = -1;
			}
		}

		protected override void DeactivateCursor()
		{
			// The pending preview is dismissed first so its callbacks do not repaint after
			// deactivation. The feedback ids and flag go by reference so the helper can reset
			// them.
			DismissRequestBombardPreview();
			BombardmentCursorHelper.StopTileFeedback(ref feedbackIds, ref feedbackEnabled);
			hoveredBattle = null;
			base.DeactivateCursor();
		}

		protected override void OnStrikeOrderCompleted()
		{
			// The voice plays only when a ticket exists and its result is Processed; the base
			// completion runs in every case.
			if (strikeOrderTicket != null && strikeOrderTicket.Result == PostOrderResponse.Processed)
			{
				SelectedPresentationSquadron.PlayUnitVoice(UnitVoiceKey.SquadronAirStrike);
			}

			base.OnStrikeOrderCompleted();
		}

		/// <summary>
		/// Returns true only when the tile is visible and is listed among the air strike's valid
		/// positions. Even then, the returned flags are that target's own and may be non-None.
		/// Every false path leaves targetGUID at Zero.
		/// </summary>
		protected override bool IsTargetAtPosition(int tileIndex, out SquadronActionFailureFlags squadronActionFailureFlags, ref SimulationEntityGUID targetGUID)
		{
			SquadronActionInfo squadronActionInfo = Snapshots.SquadronCursorSnapshot.PresentationData.SquadronActions[(int)SquadronActionType.AirStrike];
			targetGUID = SimulationEntityGUID.Zero;

			WorldPosition worldPosition = new WorldPosition(tileIndex);
			if (!Presentation.PresentationVisibilityController.IsTileVisible(worldPosition))
			{
				squadronActionFailureFlags = SquadronActionFailureFlags.NoTarget;
				return false;
			}

			// The search runs from the last entry backward, so if a tile is listed twice the later
			// entry wins.
			for (int index = squadronActionInfo.ValidTargetsCount - 1; index >= 0; index--)
			{
				if (squadronActionInfo.ValidPositions[index] == tileIndex)
				{
					squadronActionFailureFlags = squadronActionInfo.TargetsFailureFlags[index];
					targetGUID = squadronActionInfo.ValidTargets[index];
					return true;
				}
			}

			squadronActionFailureFlags = SquadronActionFailureFlags.InvalidTarget;
			return false;
		}

		protected override Order CreateOrder()
		{
			// Taken by reference so the snapshot's action struct is read in place rather than
			// copied.
			ref SquadronActionInfo squadronActionInfo = ref Snapshots.SquadronCursorSnapshot.PresentationData.SquadronActions[(int)SquadronActionType.AirStrike];

			int tileIndex = worldPosition.ToTileIndex();

			// Always take frozen selection
			SimulationEntityGUID[] simulationEntityGuidArray;
			// Only the first SelectedUnitCount entries are copied. For example, a selection buffer
			// of 8 with 3 selected gives an array of 3.
			if (SelectedUnitCount > 0)
			{
				simulationEntityGuidArray = new SimulationEntityGUID[SelectedUnitCount];
				Array.Copy(SelectedUnits, simulationEntityGuidArray, SelectedUnitCount);
			}
			// Else take all the units that can Air Strike
			else // SelectedUnitCount < 1
			{
				// With nothing selected, every unit the snapshot lists as able to air strike is
				// sent.
				int command_availableUnitsLength = squadronActionInfo.AvailableUnitsCount;
				simulationEntityGuidArray = new SimulationEntityGUID[command_availableUnitsLength];
				Array.Copy(squadronActionInfo.AvailableUnits, simulationEntityGuidArray, command_availableUnitsLength);
			}

			return new OrderCreateAirStrike(EntityGUID, tileIndex, simulationEntityGuidArray);
		}

		protected override bool MessageModalWindow_AcceptDeclareWarAndPostOrder()
		{
			// First declare war
			if (requestBombardPreview.DefenderEmpireIndex >= 0)
			{
				SandboxManager.PostOrder(new OrderDeclareAnyWar() { OtherEmpireIndex = Snapshots.DiplomaticSnapshot.PresentationData.GetDiplomaticGroupLeaderEmpireIndex(requestBombardPreview.DefenderEmpireIndex) });
			}

			// Then issue strike order (OnStrikeOrderCompleted will play the voice on success)
			SendStrikeOrder();

			return true;
		}

		protected override void SendOrderOrOpenWarModal(SquadronActionFailureFlags failureFlags)
		{
			// Any non-None flag opens the modal instead of striking; accepting it runs
			// MessageModalWindow_AcceptDeclareWarAndPostOrder.
			if (failureFlags != SquadronActionFailureFlags.None)
			{
				BombardmentCursorHelper.WorkingStringBuilder.AppendString(TextUtils.Localize("%ModalConfirmDeclareWarAndOrderDescription"));

				int defenderEmpireIndex = bombardPreviewInfo.DefenderEmpireIndex;
				if (defenderEmpireIndex >= 0)
				{
					BaseArmyCursor.FillDeclarWarDescription(BombardmentCursorHelper.WorkingStringBuilder, defenderEmpireIndex);
				}

				declareWarMessage.Description = BombardmentCursorHelper.WorkingStringBuilder.ToString();
				// The shared builder is cleared after use so its next user starts from an empty
				// string.
				BombardmentCursorHelper.WorkingStringBuilder.Clear();

				MessageModalWindow.ShowMessage(ref declareWarMessage);
			}
			else
			{
				SendStrikeOrder();
			}
		}

		/// <summary>
		/// Paints a completed, valid preview on the debug layer; a missing or failed request paints
		/// nothing.
		/// </summary>
		void OnRequestCompleted()
		{
			if (requestBombardPreview == null)
			{
				return;
			}

			if (requestBombardPreview.FailureFlags != ArmyActionFailureFlags.None)
			{
				return;
			}

			Color attackOrderColor = new Color(1.0f, 0.1f, 0.1f, 0.5f);

			for (int i = requestBombardPreview.AntiAirSourcesCount - 1; i >= 0; i--)
			{
				ref RequestBombardPreview.AntiAirDefenderSource antiAirSource = ref requestBombardPreview.AntiAirSources[i];
				WorldPosition worldPos = new WorldPosition(antiAirSource.TileIndex);
				// Opacity is the anti-air strength relative to the attacker, clamped to 0.2..0.9.
				// For example, 3/10 stays 0.3, 12/10 becomes 0.9 and 1/10 becomes 0.2.
				float alpha = (float)(antiAirSource.AntiAirCombatStrength / requestBombardPreview.AttackerCombatStrength);
				alpha = Mathf.Min(alpha, 0.9f);
				alpha = Mathf.Max(alpha, 0.2f);
				Color antiAirColor = new Color(0.5f, 0.0f, 1.0f, alpha);
				terrainDebuggingService.SetHexagonColor(debugLayerID, worldPos.ToHexagonOffsetCoords(), antiAirColor);
			}

			for (int i = requestBombardPreview.ResultsCount - 1; i >= 0; i--)
			{
				ref RequestBombardPreview.BombardResultPreview bombardPreview = ref requestBombardPreview.Results[i];
				int tileIndex = bombardPreview.TileIndex;
				WorldPosition worldPos = new WorldPosition(tileIndex);
				// Tiles of the local empire are hatched and other tiles are bordered, both in
				// half-transparent red at width 0.2.
				if (bombardPreview.EmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
				{
					terrainDebuggingService.SetHexagonHatchingColor(debugLayerID, worldPos.ToHexagonOffsetCoords(), attackOrderColor);
					terrainDebuggingService.SetHexagonHatchingWidth(debugLayerID, worldPos.ToHexagonOffsetCoords(), 0.2f);
				}
				else
				{
					terrainDebuggingService.SetHexagonBorderColor(debugLayerID, worldPos.ToHexagonOffsetCoords(), attackOrderColor);
					terrainDebuggingService.SetHexagonBorderWidth(debugLayerID, worldPos.ToHexagonOffsetCoords(), 0.2f);
				}
			}
		}

		void RequestBombardPreview_UponCompletion()
		{
			// The ticket is cleared first, so a later DismissRequestBombardPreview takes the
			// direct reset path. The preview is synchronized before painting and notifying, so
			// listeners get the new data.
			requestBombardPreviewTicket = null;
			bombardPreviewInfo.Synchronize(requestBombardPreview);

			OnRequestCompleted();
			RequestBombardPreviewChanged?.Invoke(bombardPreviewInfo);
		}

		void RequestBombardPreview_UponCancel()
		{
			requestBombardPreviewTicket = null;
			ResetBombardPreviewRequest();
		}

		void RequestBombardPreview_UponException(Exception exception)
		{
			// A failed request is logged and then treated like a cancel.
			requestBombardPreviewTicket = null;
			Diagnostics.LogException(exception);
			ResetBombardPreviewRequest();
		}

		protected PresentationBattle hoveredBattle;
		private PostRequestTicket requestBombardPreviewTicket;
		/// <summary>
		/// A single request object is reused for every preview request.
		/// </summary>
		private Cyrotor.Mercury.Interop.RequestBombardPreview requestBombardPreview = new Cyrotor.Mercury.Interop.RequestBombardPreview();
		/// <summary>
		/// Its AttackerCollectionGUID being valid marks that there is a preview to clear.
		/// </summary>
		private BombardPreviewInfo bombardPreviewInfo;
		private SimulationEntityGUID attackerCollectionGUID;
		private SimulationEntityGUID[] attackerInvolvedUnitGUIDs;

		static CircleWorldArea circleWorldArea = new CircleWorldArea();

		/// <summary>
		/// Seven slots, each holding a tile feedback id, or -1 when unused after activation.
		/// </summary>
		private int[] feedbackIds = new int[7];
		private bool feedbackEnabled = false;
	}
}
