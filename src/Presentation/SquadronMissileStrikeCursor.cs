/*
 * Drives the missile strike cursor, which fires one unit at a time. The unit is the first one
 * listed as available in the snapshot's SquadronActions slot 8 and, when there is a selection,
 * also selected. SendRequestBombardPreview posts a reusable preview request for a tile. On
 * completion the result is copied into bombardPreviewInfo, anti-air sources and affected tiles are
 * painted, and RequestBombardPreviewChanged is raised. Cancellation or an exception clears the
 * preview instead. When a strike order is processed, that unit is unselected and the next eligible
 * one is picked, and any target with failure flags first goes through a declare-war modal.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Audio;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using static Cyrotor.Mercury.UI.Utils;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public partial class SquadronMissileStrikeCursor : BaseSquadronDamageCursor, ICursorWithBombardPreview
	{
		/// <summary>
		/// Raised with the current preview both after a completed request and after a reset that
		/// actually cleared something.
		/// </summary>
		public event Action<BombardPreviewInfo> RequestBombardPreviewChanged;

		/// <summary>
		/// A ref return, so callers read and write the field itself rather than a copy of the
		/// struct.
		/// </summary>
		ref BombardPreviewInfo ICursorWithBombardPreview.BombardPreviewInfo
		{
			get
			{
				return ref this.bombardPreviewInfo;
			}
		}

		public override SquadronActionType GetSquadronActionType()
		{
			return SquadronActionType.OrderMissileStrike;
		}

		public void ForcePreviewRefresh()
		{
			this.UpdatePreviewRequest(this.worldPosition);
		}

		/// <summary>
		/// The same RequestBombardPreview instance is overwritten and reposted for every preview.
		/// Every registered callback nulls requestBombardPreviewTicket, which is how
		/// DismissRequestBombardPreview tells whether a request is still pending.
		/// </summary>
		public void SendRequestBombardPreview(SimulationEntityGUID attackerCollectionGUID, SimulationEntityGUID[] attackerInvolvedUnitGUIDs, DamageActionType damageActionType, int centerTileIndex)
		{
			this.requestBombardPreview.AttackerCollectionGUID = attackerCollectionGUID;
			this.requestBombardPreview.AttackerInvolvedUnitGUIDs = attackerInvolvedUnitGUIDs;
			this.requestBombardPreview.DamageActionType = damageActionType;
			this.requestBombardPreview.CenterTileIndex = centerTileIndex;
			this.requestBombardPreviewTicket = SandboxManager.PostAndTrackRequest(this.requestBombardPreview);
			this.requestBombardPreviewTicket.UponCompletion(new Action(this.RequestBombardPreview_UponCompletion));
			this.requestBombardPreviewTicket.UponCancel(new Action(this.RequestBombardPreview_UponCancel));
			this.requestBombardPreviewTicket.UponException(new Action<Exception>(this.RequestBombardPreview_UponException));
		}

		/// <summary>
		/// With no pending ticket it resets at once; otherwise it cancels and leaves the reset to
		/// the registered UponCancel handler.
		/// </summary>
		public void DismissRequestBombardPreview()
		{
			if (this.requestBombardPreviewTicket == null)
			{
				this.ResetBombardPreviewRequest();
				return;
			}
			this.requestBombardPreviewTicket.Cancel();
		}

		public void ResetBombardPreviewRequest()
		{
			// When the stored preview has no valid attacker collection, nothing is cleared and
			// listeners are not notified.
			if (!this.bombardPreviewInfo.AttackerCollectionGUID.IsValid)
			{
				return;
			}
			this.bombardPreviewInfo = default(BombardPreviewInfo);
			Action<BombardPreviewInfo> requestBombardPreviewChanged = this.RequestBombardPreviewChanged;
			if (requestBombardPreviewChanged == null)
			{
				return;
			}
			requestBombardPreviewChanged(this.bombardPreviewInfo);
		}

		/// <summary>
		/// Debug text checks in order: no request, failure flags set, no results; only then does it
		/// list one line per result with its min/max damage.
		/// </summary>
		public override void OnDraw()
		{
			base.OnDraw();
			if (this.requestBombardPreview == null)
			{
				GUILayout.Label("No request received", Array.Empty<GUILayoutOption>());
				return;
			}
			if (this.requestBombardPreview.FailureFlags != ArmyActionFailureFlags.None)
			{
				GUILayout.Label("Last request was invalid", Array.Empty<GUILayoutOption>());
				return;
			}
			if (this.requestBombardPreview.Results == null)
			{
				GUILayout.Label("Last request has no Results", Array.Empty<GUILayoutOption>());
				return;
			}
			GUILayout.Label("TileIndex: " + this.requestBombardPreview.CenterTileIndex, Array.Empty<GUILayoutOption>());
			GUILayout.Label("Result count: " + this.requestBombardPreview.Results.Length, Array.Empty<GUILayoutOption>());
			int i = 0;
			while (i < this.requestBombardPreview.Results.Length)
			{
				RequestBombardPreview.BombardResultPreview bombardResultPreview = this.requestBombardPreview.Results[i];
				GUILayout.Label(string.Format("  Result #{0}: tileIndex={1} guid={2} damage={3}/{4}", new object[]
				{
					i,
					bombardResultPreview.TileIndex,
					bombardResultPreview.EntityGUID,
					bombardResultPreview.TotalMinimumDamage,
					bombardResultPreview.TotalMaximumDamage
				}), Array.Empty<GUILayoutOption>());
				i++;
			}
		}

		public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
		{
			base.OnPositionChanged(newPosition, oldPosition);
			this.UpdatePreviewRequest(newPosition);
		}

		protected override void ActivateCursor(SimulationEntityGUID squadronGuid)
		{
			base.ActivateCursor(squadronGuid);
			this.constructibleDatabase = Databases.GetDatabase<ConstructibleDefinition>(false);
			this.DisplayPositionsDebug(true);
			this.feedbackEnabled = false;
			for (int i = 0; i < this.feedbackIds.Length; i++)
			{
				this.feedbackIds[i] = -1;
			}
			// If no unit can fire, the cursor backs out, but the preview update below still runs.
			if (!this.TrySetNextAvailableUnit())
			{
				this.Back();
			}
			this.UpdatePreviewRequest(this.worldPosition);
		}

		protected override void SquadronCursorSnapshot_PresentationDataChanged()
		{
			base.SquadronCursorSnapshot_PresentationDataChanged();
			// Snapshot updates without a valid entity are ignored, leaving the current unit and
			// preview as they are.
			if (!Snapshots.SquadronCursorSnapshot.PresentationData.EntityGUID.IsValid)
			{
				return;
			}
			if (!this.TrySetNextAvailableUnit())
			{
				this.Back();
				return;
			}
			this.UpdatePreviewRequest(this.worldPosition);
		}

		protected override void DeactivateCursor()
		{
			this.DismissRequestBombardPreview();
			BombardmentCursorHelper.StopTileFeedback(ref this.feedbackIds, ref this.feedbackEnabled);
			this.hoveredBattle = null;
			base.DeactivateCursor();
		}

		protected override void OnStrikeOrderCompleted()
		{
			// Only a processed order consumes the unit; if another unit is eligible the cursor
			// stays active with a refreshed preview and skips the base handler.
			if (this.strikeOrderTicket != null && this.strikeOrderTicket.Result == PostOrderResponse.Processed)
			{
				this.SelectedPresentationSquadron.PlayUnitVoice(UnitVoiceKey.DefuseBomb);
				this.UnselectUnit(this.UnitGUID, SquadronCursorSnapshot.ActivationFlags.ActivatedInSquadron, false);
				if (this.TrySetNextAvailableUnit())
				{
					this.UpdatePreviewRequest(this.worldPosition);
					return;
				}
			}
			base.OnStrikeOrderCompleted();
		}

		protected override bool IsTargetAtPosition(int tileIndex, out SquadronActionFailureFlags squadronActionFailureFlags, ref SimulationEntityGUID targetGUID)
		{
			// A negative tile index is rejected as NotInRange before the snapshot is read.
			if (tileIndex < 0)
			{
				squadronActionFailureFlags = SquadronActionFailureFlags.NotInRange;
				return false;
			}
			SquadronActionInfo squadronActionInfo = Snapshots.SquadronCursorSnapshot.PresentationData.SquadronActions[8];
			targetGUID = SimulationEntityGUID.Zero;
			WorldPosition worldPosition = new WorldPosition(tileIndex);
			// A tile hidden from the player is rejected with PositionNotVisible even when it is
			// listed.
			if (!Presentation.PresentationVisibilityController.IsTileVisible(worldPosition))
			{
				squadronActionFailureFlags = SquadronActionFailureFlags.PositionNotVisible;
				return false;
			}
			// ValidPositions, TargetsFailureFlags and ValidTargets are parallel; a listed tile
			// returns true with its own flags and target.
			for (int i = squadronActionInfo.ValidTargetsCount - 1; i >= 0; i--)
			{
				if (squadronActionInfo.ValidPositions[i] == tileIndex)
				{
					squadronActionFailureFlags = squadronActionInfo.TargetsFailureFlags[i];
					targetGUID = squadronActionInfo.ValidTargets[i];
					return true;
				}
			}
			// A visible but unlisted tile gives InvalidTarget.
			squadronActionFailureFlags = SquadronActionFailureFlags.InvalidTarget;
			return false;
		}

		protected override Order CreateOrder()
		{
			// The strike comes from the single UnitGUID chosen by TrySetNextAvailableUnit, not
			// from the whole selection.
			return new OrderMissileStrike((ulong)this.EntityGUID, (ulong)this.UnitGUID, this.worldPosition.ToTileIndex());
		}

		protected override bool MessageModalWindow_AcceptDeclareWarAndPostOrder()
		{
			// A negative DefenderEmpireIndex means there is no empire to declare war on; the
			// strike is sent either way.
			if (this.requestBombardPreview.DefenderEmpireIndex >= 0)
			{
				OrderDeclareAnyWar order = new OrderDeclareAnyWar
				{
					OtherEmpireIndex = Snapshots.DiplomaticSnapshot.PresentationData.GetDiplomaticGroupLeaderEmpireIndex(this.requestBombardPreview.DefenderEmpireIndex)
				};
				SandboxManager.PostOrder(order);
			}
			this.SendStrikeOrder();
			return true;
		}

		protected override void SendOrderOrOpenWarModal(SquadronActionFailureFlags failureFlags)
		{
			// Any failure flag opens the modal instead of striking; the strike is then sent only
			// from MessageModalWindow_AcceptDeclareWarAndPostOrder.
			if (failureFlags != SquadronActionFailureFlags.None)
			{
				BombardmentCursorHelper.WorkingStringBuilder.AppendString(TextUtils.Localize("%ModalConfirmDeclareWarAndOrderDescription", false));
				int defenderEmpireIndex = this.bombardPreviewInfo.DefenderEmpireIndex;
				if (defenderEmpireIndex >= 0)
				{
					BaseArmyCursor.FillDeclarWarDescription(BombardmentCursorHelper.WorkingStringBuilder, defenderEmpireIndex);
				}
				this.declareWarMessage.Description = BombardmentCursorHelper.WorkingStringBuilder.ToString();
				// The shared builder is cleared after use so the next user starts empty.
				BombardmentCursorHelper.WorkingStringBuilder.Clear();
				MessageModalWindow.ShowMessage(ref this.declareWarMessage);
				return;
			}
			this.SendStrikeOrder();
		}

		/// <summary>
		/// Walks UnitInfo in order and picks the first unit that is in the available list and, when
		/// a selection exists, selected; it also counts all eligible units and reports the count.
		/// Example: units 1 and 3 of 4 are eligible, so UnitGUID is unit 1, the count is 2 and the
		/// result is true. With none eligible, UnitGUID stays Zero and 0 is reported.
		/// </summary>
		private bool TrySetNextAvailableUnit()
		{
			this.UnitGUID = SimulationEntityGUID.Zero;
			SquadronCursorSnapshot.Data presentationData = Snapshots.SquadronCursorSnapshot.PresentationData;
			int nextAvailableUnitChanged = 0;
			bool result = false;
			SimulationEntityGUID[] availableUnits = presentationData.SquadronActions[8].AvailableUnits;
			int availableUnitsCount = presentationData.SquadronActions[8].AvailableUnitsCount;
			if (availableUnitsCount > 0)
			{
				for (int i = 0; i < this.UnitCount; i++)
				{
					ref UnitInfo unitInfo = ref presentationData.UnitInfo[i];
					// An empty selection (SelectedUnitCount 0) lets every available unit qualify.
					if (Array.IndexOf<SimulationEntityGUID>(availableUnits, unitInfo.SimulationEntityGUID, 0, availableUnitsCount) >= 0 && (this.SelectedUnitCount <= 0 || Array.IndexOf<SimulationEntityGUID>(this.SelectedUnits, unitInfo.SimulationEntityGUID, 0, this.SelectedUnitCount) >= 0))
					{
						nextAvailableUnitChanged++;
						if (!result)
						{
							this.UnitGUID = unitInfo.SimulationEntityGUID;
							result = true;
						}
					}
				}
			}
			BombardmentCursorHelper.SquadronMissileStrikeCursor_NextAvailableUnitChanged(nextAvailableUnitChanged);
			return result;
		}

		private void OnRequestCompleted()
		{
			// Painting runs only when the failure flags contain nothing outside
			// ArmyBombardCursor.ValidActionFailureFlags.
			if (this.requestBombardPreview == null || (this.requestBombardPreview.FailureFlags & ~ArmyBombardCursor.ValidActionFailureFlags) != ArmyActionFailureFlags.None)
			{
				return;
			}
			Color color = new Color(1f, 0.1f, 0.1f, 0.5f);
			for (int i = this.requestBombardPreview.AntiAirSourcesCount - 1; i >= 0; i--)
			{
				RequestBombardPreview.AntiAirDefenderSource antiAirDefenderSource = this.requestBombardPreview.AntiAirSources[i];
				WorldPosition worldPosition = new WorldPosition(antiAirDefenderSource.TileIndex);
				// The opacity is the anti-air to attacker strength ratio clamped to [0.2, 0.9]:
				// 150 against 100 gives 0.9 and 5 against 100 gives 0.2.
				float alpha = (float)(antiAirDefenderSource.AntiAirCombatStrength / this.requestBombardPreview.AttackerCombatStrength);
				alpha = Mathf.Min(alpha, 0.9f);
				alpha = Mathf.Max(alpha, 0.2f);
				Color antiAirColor = new Color(0.5f, 0f, 1f, alpha);
				this.terrainDebuggingService.SetHexagonColor(this.debugLayerID, worldPosition.ToHexagonOffsetCoords(), antiAirColor);
			}
			for (int j = this.requestBombardPreview.ResultsCount - 1; j >= 0; j--)
			{
				RequestBombardPreview.BombardResultPreview bombardResultPreview = this.requestBombardPreview.Results[j];
				int tileIndex = bombardResultPreview.TileIndex;
				WorldPosition resultPosition = new WorldPosition(tileIndex);
				// The local empire's own tiles get red hatching, while other empires' tiles get a
				// red border, both at width 0.2.
				if (bombardResultPreview.EmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
				{
					this.terrainDebuggingService.SetHexagonHatchingColor(this.debugLayerID, resultPosition.ToHexagonOffsetCoords(), color);
					this.terrainDebuggingService.SetHexagonHatchingWidth(this.debugLayerID, resultPosition.ToHexagonOffsetCoords(), 0.2f);
				}
				else
				{
					this.terrainDebuggingService.SetHexagonBorderColor(this.debugLayerID, resultPosition.ToHexagonOffsetCoords(), color);
					this.terrainDebuggingService.SetHexagonBorderWidth(this.debugLayerID, resultPosition.ToHexagonOffsetCoords(), 0.2f);
				}
			}
		}

		private void RequestBombardPreview_UponCompletion()
		{
			this.requestBombardPreviewTicket = null;
			// bombardPreviewInfo is refreshed from the request before painting and before
			// listeners are notified.
			this.bombardPreviewInfo.Synchronize(this.requestBombardPreview);
			this.OnRequestCompleted();
			Action<BombardPreviewInfo> requestBombardPreviewChanged = this.RequestBombardPreviewChanged;
			if (requestBombardPreviewChanged == null)
			{
				return;
			}
			requestBombardPreviewChanged(this.bombardPreviewInfo);
		}

		private void RequestBombardPreview_UponCancel()
		{
			this.requestBombardPreviewTicket = null;
			this.ResetBombardPreviewRequest();
		}

		private void RequestBombardPreview_UponException(Exception exception)
		{
			this.requestBombardPreviewTicket = null;
			// After logging, the preview is reset so listeners do not keep the last result.
			Diagnostics.LogException(exception, 0);
			this.ResetBombardPreviewRequest();
		}

		private RequestBombardPreview requestBombardPreview = new RequestBombardPreview();

		protected PresentationBattle hoveredBattle;

		private PostRequestTicket requestBombardPreviewTicket;

		private BombardPreviewInfo bombardPreviewInfo;

		private IDatabase<ConstructibleDefinition> constructibleDatabase;

		private int[] feedbackIds = new int[7];

		private bool feedbackEnabled;

		private static CircleWorldArea circleWorldArea = new CircleWorldArea();
	}
}
