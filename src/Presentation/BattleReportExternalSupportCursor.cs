/*
 * Drives the battle-report cursor for aiming external support (artillery, air or missile) at tiles
 * of a battle. ChangeSelectedExternalSupport starts the cursor snapshot and subscribes to two
 * snapshots; once cursor data arrives, each cursor move rebuilds an asynchronous bombard-preview
 * request whose completion redraws the debug hex layer and raises RequestBombardPreviewChanged. A
 * left click posts a damage order for the chosen unit, and each completed order or support-data
 * change picks the next eligible unit or leaves the cursor. The preview ticket, the reused request
 * object and the readiness flag are shared state that every path resets before it starts new work.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Camera;
using Cyrotor.Graphics.Rendering;
using Cyrotor.Graphics.Services;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using Cyrotor.Wwise.Audio;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	/// <summary>
	/// Entered only through ChangeSelectedExternalSupport, which calls base.Activate itself,
	/// because the public Activate override throws.
	/// </summary>
	public class BattleReportExternalSupportCursor : BattleReportCursor, ICursorWithBombardPreview
	{
		/// <summary>
		/// Unit used for artillery and missile previews and orders, chosen by
		/// TrySetNextAvailableUnit; it stays Zero for air support, which sends a list of units
		/// instead.
		/// </summary>
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SelectedArtilleryOrMissileUnitGUID;

		/// <summary>
		/// Created lazily by InitTerrainDebuggingServiceIFN; every method that draws or clears
		/// hexagons must call that first or go through DisplayPossiblePositions.
		/// </summary>
		protected Cyrotor.Mercury.Terrain.TerrainDebuggingService terrainDebuggingService;

		protected Cyrotor.Mercury.Terrain.ITerrainPickingService terrainPickingService;

		/// <summary>
		/// Layer bound once per instance when the debugging service is first fetched, and used for
		/// every hexagon colour set or cleared here.
		/// </summary>
		protected int debugLayerID;

		/// <summary>
		/// Ticket of the last posted damage order; while it is not done, further left clicks are
		/// ignored so one order cannot be posted twice.
		/// </summary>
		protected Cyrotor.Mercury.Sandbox.PostOrderTicket damageOrderTicket;

		/// <summary>
		/// Non-null only while a preview request is in flight; each completion, cancel and
		/// exception handler sets it back to null so DismissRequestBombardPreview can tell whether
		/// there is anything to cancel.
		/// </summary>
		private Cyrotor.Mercury.Sandbox.PostRequestTicket requestBombardPreviewTicket;

		/// <summary>
		/// Result copied from the request on completion and cleared to default on reset; an invalid
		/// AttackerCollectionGUID marks it as empty.
		/// </summary>
		private Cyrotor.Mercury.Interop.BombardPreviewInfo bombardPreviewInfo;

		/// <summary>
		/// False from ChangeSelectedExternalSupport until the cursor snapshot first reports data,
		/// so no preview is requested against stale or missing targetable tiles.
		/// </summary>
		private bool battleExternalSupportCursorSnapshotReady;

		private bool feedbackEnabled;

		/// <summary>
		/// Returns a reference to the field itself, so interface callers read the current preview
		/// without copying the struct.
		/// </summary>
		ref Cyrotor.Mercury.Interop.BombardPreviewInfo Cyrotor.Mercury.Presentation.ICursorWithBombardPreview.BombardPreviewInfo
		{
			get
			{
				return ref this.bombardPreviewInfo;
			}
		}

		/// <summary>
		/// One request object is reused for every preview: it carries the parameters out and, after
		/// completion, holds the results and anti-air sources that UpdatePreviewVisuals draws.
		/// </summary>
		private Cyrotor.Mercury.Interop.RequestBombardPreview requestBombardPreview = new Cyrotor.Mercury.Interop.RequestBombardPreview();

		/// <summary>
		/// Handles of tile feedback effects, passed by reference to BombardmentCursorHelper
		/// together with feedbackEnabled so it can start, update and stop them.
		/// </summary>
		private int[] feedbackIds = new int[7];

		public event System.Action<Cyrotor.Mercury.Interop.BombardPreviewInfo> RequestBombardPreviewChanged;

		/// <summary>
		/// Fills the shared request, cancels any request still in flight, then posts a tracked
		/// request whose completion, cancel and exception callbacks update bombardPreviewInfo.
		/// </summary>
		public void SendRequestBombardPreview(Cyrotor.Mercury.Simulation.SimulationEntityGUID attackerCollectionGUID, Cyrotor.Mercury.Simulation.SimulationEntityGUID[] attackerInvolvedUnitGUIDs, Cyrotor.Mercury.Interop.DamageActionType damageActionType, int centerTileIndex)
		{
			this.requestBombardPreview.AttackerCollectionGUID = attackerCollectionGUID;
			this.requestBombardPreview.AttackerInvolvedUnitGUIDs = attackerInvolvedUnitGUIDs;
			this.requestBombardPreview.DamageActionType = damageActionType;
			this.requestBombardPreview.CenterTileIndex = centerTileIndex;
			// Runs after the fields are set but before posting, so the new ticket never coexists
			// with an older one.
			this.DismissRequestBombardPreview();
			this.requestBombardPreviewTicket = SandboxManager.PostAndTrackRequest(this.requestBombardPreview);
			this.requestBombardPreviewTicket.UponCompletion(new Action(this.RequestBombardPreview_UponCompletion));
			this.requestBombardPreviewTicket.UponCancel(new Action(this.RequestBombardPreview_UponCancel));
			this.requestBombardPreviewTicket.UponException(new Action<Exception>(this.RequestBombardPreview_UponException));
		}

		/// <summary>
		/// With no ticket in flight the preview is reset at once; otherwise the reset is left to
		/// the cancel callback, which also clears the ticket.
		/// </summary>
		public void DismissRequestBombardPreview()
		{
			if (this.requestBombardPreviewTicket == null)
			{
				this.ResetBombardPreviewRequest();
			}
			else
			{
				this.requestBombardPreviewTicket.Cancel();
			}
		}

		public void ResetBombardPreviewRequest()
		{
			// An invalid attacker collection means the preview is already empty, so listeners are
			// not notified again with the same empty value.
			if (!this.bombardPreviewInfo.AttackerCollectionGUID.IsValid)
			{
				return;
			}
			this.bombardPreviewInfo = default(Cyrotor.Mercury.Interop.BombardPreviewInfo);
			if (this.RequestBombardPreviewChanged != null)
			{
				this.RequestBombardPreviewChanged(this.bombardPreviewInfo);
			}
		}

		public override void Activate(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid)
		{
			throw new InvalidOperationException("Use Cyrotor.Mercury.Presentation.PresentationCursorController.ChangeToBattleReportExternalSupportCursor() instead.");
		}

		/// <summary>
		/// Order: stop the preview and tile feedback, let the base cursor deactivate, then clear
		/// the debug layer, stop the cursor snapshot and unsubscribe both handlers. The service is
		/// fetched first because Deactivate can run before anything was drawn.
		/// </summary>
		public override void Deactivate()
		{
			this.DismissRequestBombardPreview();
			BombardmentCursorHelper.StopTileFeedback(ref this.feedbackIds, ref this.feedbackEnabled);
			base.Deactivate();
			this.InitTerrainDebuggingServiceIFN();
			this.terrainDebuggingService.ClearHexagons(this.debugLayerID);
			Cyrotor.Mercury.Interop.Snapshots.BattleExternalSupportCursorSnapshot.Stop();
			Cyrotor.Mercury.Interop.Snapshots.BattleExternalSupportCursorSnapshot.PresentationDataChanged -= new System.Action(this.BattleExternalSupportCursorSnapshot_PresentationDataChanged);
			Cyrotor.Mercury.Interop.Snapshots.BattleExternalSupportSnapshot.PresentationDataChanged -= new System.Action(this.BattleExternalSupportSnapshot_PresentationDataChanged);
		}

		/// <summary>
		/// Calling Deactivate first removes the snapshot handlers before they are added again, so
		/// switching support repeatedly never subscribes them twice.
		/// </summary>
		public void ChangeSelectedExternalSupport(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid, Cyrotor.Mercury.Simulation.SimulationEntityGUID externalUnitCollectionGuid)
		{
			this.Deactivate();
			base.Activate(battleGuid);
			this.battleExternalSupportCursorSnapshotReady = false;
			Cyrotor.Mercury.Interop.Snapshots.BattleExternalSupportCursorSnapshot.Start(battleGuid, externalUnitCollectionGuid);
			Cyrotor.Mercury.Interop.Snapshots.BattleExternalSupportCursorSnapshot.PresentationDataChanged += new System.Action(this.BattleExternalSupportCursorSnapshot_PresentationDataChanged);
			Cyrotor.Mercury.Interop.Snapshots.BattleExternalSupportSnapshot.PresentationDataChanged += new System.Action(this.BattleExternalSupportSnapshot_PresentationDataChanged);
			this.TrySetNextAvailableUnit();
			// The ready flag was just cleared, so this call only dismisses the old preview and
			// stops feedback; the real request comes from the cursor snapshot's data-changed
			// handler.
			this.UpdatePreviewRequest(this.worldPosition);
		}

		public override void OnPositionChanged(Cyrotor.Mercury.WorldPosition newPosition, Cyrotor.Mercury.WorldPosition oldPosition)
		{
			base.OnPositionChanged(newPosition, oldPosition);
			this.UpdatePreviewRequest(newPosition);
		}

		/// <summary>
		/// A left click goes through these gates in order: the local empire may act, the tile is
		/// visible and targetable, no damage order is pending, and the failure flags for the
		/// current support type are None. Only then is an order built and posted.
		/// </summary>
		public override void OnClick(MouseButton mouseButton)
		{
			if (mouseButton == MouseButton.Left)
			{
				if (!this.CanInteract())
				{
					return;
				}
				Cyrotor.Mercury.Interop.ArmyActionFailureFlags armyActionFailureFlags;
				Cyrotor.Mercury.Interop.SquadronActionFailureFlags squadronActionFailureFlags;
				if (!this.IsTargetAtPosition(this.worldPosition.ToTileIndex(), out armyActionFailureFlags, out squadronActionFailureFlags))
				{
					return;
				}
				if (this.damageOrderTicket != null && !this.damageOrderTicket.IsDone)
				{
					return;
				}
				Cyrotor.Mercury.Interop.BattleExternalSupportCursorSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.BattleExternalSupportCursorSnapshot.PresentationData;
				// Artillery is judged only by army flags and air or missile only by squadron
				// flags; the flag of the other kind keeps IsTargetAtPosition's default and is
				// ignored here.
				if (presentationData.SupportType == Cyrotor.Mercury.Interop.DamageActionType.Artillery && armyActionFailureFlags != Cyrotor.Mercury.Interop.ArmyActionFailureFlags.None)
				{
					return;
				}
				if ((presentationData.SupportType == Cyrotor.Mercury.Interop.DamageActionType.Air || presentationData.SupportType == Cyrotor.Mercury.Interop.DamageActionType.Missile) && squadronActionFailureFlags != Cyrotor.Mercury.Interop.SquadronActionFailureFlags.None)
				{
					return;
				}
				Cyrotor.Mercury.Interop.Order supportDamageOrder = this.GetSupportDamageOrder();
				// GetSupportDamageOrder returns null for support types other than artillery, air
				// and missile, in which case nothing is posted and no sound plays.
				if (supportDamageOrder != null)
				{
					this.damageOrderTicket = SandboxManager.PostAndTrackOrder(supportDamageOrder);
					this.damageOrderTicket.UponCompletion(new Action(this.OnDamageOrderCompleted));
					Cyrotor.Framework.Services.GetService<IAudioModulesService>().SendAudioEvent(AudioEvents.BombardCursorClick);
				}
			}
			else if (mouseButton == MouseButton.Right)
			{
				this.Back();
			}
		}

		/// <summary>
		/// Falls back to the default cursor when the battle no longer allows selection, otherwise
		/// returns to the battle report cursor of the same battle.
		/// </summary>
		public override void Back()
		{
			if (!this.battle.IsBattleStateValidForSelection)
			{
				Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
			}
			else
			{
				Presentation.PresentationCursorController.ChangeToBattleReportCursor(this.BattleGuid);
			}
		}

		public void ForcePreviewRefresh()
		{
			this.UpdatePreviewRequest(this.worldPosition);
		}

		/// <summary>
		/// Targetable tiles are redrawn before the flag is set so that the preview requested next
		/// sees current cursor data.
		/// </summary>
		private void BattleExternalSupportCursorSnapshot_PresentationDataChanged()
		{
			this.DisplayPossiblePositions();
			this.battleExternalSupportCursorSnapshotReady = true;
			this.UpdatePreviewRequest(this.worldPosition);
		}

		/// <summary>
		/// Fires when the support units change, for example after an order is spent; if no eligible
		/// unit remains the cursor leaves.
		/// </summary>
		private void BattleExternalSupportSnapshot_PresentationDataChanged()
		{
			if (this.TrySetNextAvailableUnit())
			{
				this.UpdatePreviewRequest(this.worldPosition);
			}
			else
			{
				this.Back();
			}
		}

		/// <summary>
		/// Every call first drops the old preview and stops tile feedback, so moving onto an
		/// invalid tile leaves nothing stale on screen. A new request is sent only with a battle
		/// past deployment, ready cursor data and a tile in the targetable list.
		/// </summary>
		private void UpdatePreviewRequest(Cyrotor.Mercury.WorldPosition destination)
		{
			this.DismissRequestBombardPreview();
			BombardmentCursorHelper.StopTileFeedback(ref this.feedbackIds, ref this.feedbackEnabled);
			if (this.battle == null || this.battle.CurrentBattleState == PresentationBattleStatus.Deployment)
			{
				return;
			}
			if (!this.battleExternalSupportCursorSnapshotReady)
			{
				return;
			}
			Cyrotor.Mercury.Interop.BattleExternalSupportCursorSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.BattleExternalSupportCursorSnapshot.PresentationData;
			int tileIndex = destination.ToTileIndex();
			// Only the first TargetableTilesCount entries are searched, as the array may be longer
			// than the valid part.
			if (Array.IndexOf<int>(presentationData.TargetableTileIndexes, tileIndex, 0, presentationData.TargetableTilesCount) < 0)
			{
				return;
			}
			Cyrotor.Mercury.Interop.BattleExternalSupportSnapshot.Data supportData = Cyrotor.Mercury.Interop.Snapshots.BattleExternalSupportSnapshot.PresentationData;
			Cyrotor.Mercury.Simulation.SimulationEntityGUID[] involvedUnitGuids = null;
			if (presentationData.SupportType == Cyrotor.Mercury.Interop.DamageActionType.Air)
			{
				int selectedUnitCount = supportData.SelectedUnitCount;
				// With no units picked by the player, every unit available for an air strike in
				// the selected collection is previewed; otherwise only the picked ones, copied
				// into an array of exact length.
				if (selectedUnitCount == 0)
				{
					int battleExternalAirSupportIndex = supportData.GetBattleExternalAirSupportIndex(presentationData.SelectedUnitCollectionGuid);
					ref readonly Cyrotor.Mercury.Interop.SquadronActionInfo airStrikeAction = ref supportData.AirSupports[battleExternalAirSupportIndex].AirStrikeAction;
					involvedUnitGuids = new Cyrotor.Mercury.Simulation.SimulationEntityGUID[airStrikeAction.AvailableUnitsCount];
					Array.Copy(airStrikeAction.AvailableUnits, involvedUnitGuids, airStrikeAction.AvailableUnitsCount);
				}
				else
				{
					involvedUnitGuids = new Cyrotor.Mercury.Simulation.SimulationEntityGUID[selectedUnitCount];
					Array.Copy(supportData.SelectedUnitGuids, involvedUnitGuids, selectedUnitCount);
				}
			}
			else
			{
				// Artillery and missile previews involve the single unit chosen by
				// TrySetNextAvailableUnit.
				involvedUnitGuids = new Cyrotor.Mercury.Simulation.SimulationEntityGUID[]
				{
					this.SelectedArtilleryOrMissileUnitGUID
				};
			}
			this.SendRequestBombardPreview(presentationData.SelectedUnitCollectionGuid, involvedUnitGuids, presentationData.SupportType, tileIndex);
			BombardmentCursorHelper.StartOrUpdateTileFeedback(ref this.feedbackIds, ref this.feedbackEnabled, this.worldPosition, this.lastWorldPosition);
		}

		/// <summary>
		/// Called only on preview completion: redraws targetable tiles, tints arena tiles within
		/// one hex of the cursor blue, draws anti-air sources in purple and outlines previewed
		/// damage, hatching tiles of the local empire and bordering the others.
		/// </summary>
		private void UpdatePreviewVisuals()
		{
			this.DisplayPossiblePositions();
			Color areaColor = new Color(0.5f, 0.5f, 1f, 0.5f);
			Color damageColor = new Color(1f, 0.1f, 0.1f, 0.5f);
			List<Cyrotor.Mercury.WorldPosition> positions = this.battle.Arena.Area.Positions;
			for (int i = positions.Count - 1; i >= 0; i--)
			{
				Cyrotor.Mercury.WorldPosition areaPosition = positions[i];
				if (areaPosition.GetDistance(this.worldPosition) <= 1)
				{
					this.terrainDebuggingService.SetHexagonColor(this.debugLayerID, areaPosition.ToHexagonOffsetCoords(), areaColor);
				}
			}
			for (int j = this.requestBombardPreview.AntiAirSourcesCount - 1; j >= 0; j--)
			{
				ref Cyrotor.Mercury.Interop.RequestBombardPreview.AntiAirDefenderSource antiAirSource = ref this.requestBombardPreview.AntiAirSources[j];
				Cyrotor.Mercury.WorldPosition antiAirPosition = new Cyrotor.Mercury.WorldPosition(antiAirSource.TileIndex);
				// Opacity follows anti-air strength relative to the attacker's, clamped to the
				// range 0.2 to 0.9: a ratio of 2 draws at 0.9 and a ratio of 0.05 at 0.2.
				float alpha = (float)(antiAirSource.AntiAirCombatStrength / this.requestBombardPreview.AttackerCombatStrength);
				alpha = Mathf.Min(alpha, 0.9f);
				alpha = Mathf.Max(alpha, 0.2f);
				Color antiAirColor = new Color(0.5f, 0f, 1f, alpha);
				this.terrainDebuggingService.SetHexagonColor(this.debugLayerID, antiAirPosition.ToHexagonOffsetCoords(), antiAirColor);
			}
			for (int k = this.requestBombardPreview.ResultsCount - 1; k >= 0; k--)
			{
				ref Cyrotor.Mercury.Interop.RequestBombardPreview.BombardResultPreview resultPreview = ref this.requestBombardPreview.Results[k];
				int tileIndex = resultPreview.TileIndex;
				Cyrotor.Mercury.WorldPosition resultPosition = new Cyrotor.Mercury.WorldPosition(tileIndex);
				if (resultPreview.EmpireIndex == Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
				{
					this.terrainDebuggingService.SetHexagonHatchingColor(this.debugLayerID, resultPosition.ToHexagonOffsetCoords(), damageColor);
					this.terrainDebuggingService.SetHexagonHatchingWidth(this.debugLayerID, resultPosition.ToHexagonOffsetCoords(), 0.2f);
				}
				else
				{
					this.terrainDebuggingService.SetHexagonBorderColor(this.debugLayerID, resultPosition.ToHexagonOffsetCoords(), damageColor);
					this.terrainDebuggingService.SetHexagonBorderWidth(this.debugLayerID, resultPosition.ToHexagonOffsetCoords(), 0.2f);
				}
			}
		}

		/// <summary>
		/// Clears the layer and colours each targetable tile white when its flag for the current
		/// support type is None and red otherwise; tiles flagged as not bombardable or not
		/// attackable are left undrawn, as are all tiles for other support types.
		/// </summary>
		private void DisplayPossiblePositions()
		{
			this.InitTerrainDebuggingServiceIFN();
			this.terrainDebuggingService.ClearHexagons(this.debugLayerID);
			Cyrotor.Mercury.Interop.BattleExternalSupportCursorSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.BattleExternalSupportCursorSnapshot.PresentationData;
			Color validColor = new Color(1f, 1f, 1f, 0.3f);
			Color invalidColor = new Color(1f, 0f, 0f, 0.3f);
			for (int i = presentationData.TargetableTilesCount - 1; i >= 0; i--)
			{
				Cyrotor.Mercury.Interop.ArmyActionFailureFlags armyActionFailureFlags = Cyrotor.Mercury.Interop.ArmyActionFailureFlags.ExternalUnitOutOfCharge;
				Cyrotor.Mercury.Interop.SquadronActionFailureFlags squadronActionFailureFlags = Cyrotor.Mercury.Interop.SquadronActionFailureFlags.ExternalUnitOutOfCharge;
				if (presentationData.SupportType == Cyrotor.Mercury.Interop.DamageActionType.Artillery)
				{
					armyActionFailureFlags = presentationData.ArmyActionFailureFlags[i];
				}
				if (presentationData.SupportType == Cyrotor.Mercury.Interop.DamageActionType.Air || presentationData.SupportType == Cyrotor.Mercury.Interop.DamageActionType.Missile)
				{
					squadronActionFailureFlags = presentationData.SquadronActionFailureFlags[i];
				}
				bool isValid;
				if (presentationData.SupportType == Cyrotor.Mercury.Interop.DamageActionType.Artillery)
				{
					if (armyActionFailureFlags == Cyrotor.Mercury.Interop.ArmyActionFailureFlags.MovementTileNotBombardable)
					{
						continue;
					}
					isValid = (presentationData.ArmyActionFailureFlags[i] == Cyrotor.Mercury.Interop.ArmyActionFailureFlags.None);
				}
				else
				{
					if (presentationData.SupportType != Cyrotor.Mercury.Interop.DamageActionType.Air && presentationData.SupportType != Cyrotor.Mercury.Interop.DamageActionType.Missile)
					{
						continue;
					}
					if (squadronActionFailureFlags == Cyrotor.Mercury.Interop.SquadronActionFailureFlags.MovementTileNotAttackable)
					{
						continue;
					}
					isValid = (presentationData.SquadronActionFailureFlags[i] == Cyrotor.Mercury.Interop.SquadronActionFailureFlags.None);
				}
				Cyrotor.Mercury.WorldPosition worldPosition = new Cyrotor.Mercury.WorldPosition(presentationData.TargetableTileIndexes[i]);
				this.terrainDebuggingService.SetHexagonColor(this.debugLayerID, worldPosition.ToHexagonOffsetCoords(), isValid ? validColor : invalidColor);
			}
			this.terrainDebuggingService.DisplayDebugLayer(this.debugLayerID);
		}

		/// <summary>
		/// Allowed only during a contender round and only when the local empire is playing, unless
		/// the EndTurn cheat is on.
		/// </summary>
		private bool CanInteract()
		{
			return this.battle.CurrentBattleState == PresentationBattleStatus.ContenderRound && (this.battle.CurrentPlayingEmpireIndex == Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex || BattleDebug.GetCheat(BattleCheatType.EndTurn));
		}

		/// <summary>
		/// Both flags start as ExternalUnitOutOfCharge. An invisible tile returns false with
		/// InvalidTileNotVisible, a tile missing from the targetable list returns false with
		/// InvalidActionZoneRange, and a listed tile returns true with its stored flag for the
		/// current support type.
		/// </summary>
		private bool IsTargetAtPosition(int tileIndex, out Cyrotor.Mercury.Interop.ArmyActionFailureFlags armyActionFailureFlags, out Cyrotor.Mercury.Interop.SquadronActionFailureFlags squadronActionFailureFlags)
		{
			Cyrotor.Mercury.Interop.BattleExternalSupportCursorSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.BattleExternalSupportCursorSnapshot.PresentationData;
			armyActionFailureFlags = Cyrotor.Mercury.Interop.ArmyActionFailureFlags.ExternalUnitOutOfCharge;
			squadronActionFailureFlags = Cyrotor.Mercury.Interop.SquadronActionFailureFlags.ExternalUnitOutOfCharge;
			Cyrotor.Mercury.WorldPosition worldPosition = new Cyrotor.Mercury.WorldPosition(tileIndex);
			if (!Cyrotor.Mercury.Presentation.Presentation.PresentationVisibilityController.IsTileVisible(worldPosition))
			{
				armyActionFailureFlags = Cyrotor.Mercury.Interop.ArmyActionFailureFlags.InvalidTileNotVisible;
				return false;
			}
			for (int i = presentationData.TargetableTilesCount - 1; i >= 0; i--)
			{
				if (presentationData.TargetableTileIndexes[i] == tileIndex)
				{
					if (presentationData.SupportType == Cyrotor.Mercury.Interop.DamageActionType.Artillery)
					{
						armyActionFailureFlags = presentationData.ArmyActionFailureFlags[i];
					}
					if (presentationData.SupportType == Cyrotor.Mercury.Interop.DamageActionType.Air || presentationData.SupportType == Cyrotor.Mercury.Interop.DamageActionType.Missile)
					{
						squadronActionFailureFlags = presentationData.SquadronActionFailureFlags[i];
					}
					return true;
				}
			}
			armyActionFailureFlags = Cyrotor.Mercury.Interop.ArmyActionFailureFlags.InvalidActionZoneRange;
			return false;
		}

		/// <summary>
		/// Artillery and missile orders name the single chosen unit; an air strike takes a copy of
		/// the player's selected units, which is an empty array when none are selected.
		/// </summary>
		private Cyrotor.Mercury.Interop.Order GetSupportDamageOrder()
		{
			Cyrotor.Mercury.Interop.BattleExternalSupportSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.BattleExternalSupportSnapshot.PresentationData;
			Cyrotor.Mercury.Interop.BattleExternalSupportCursorSnapshot.Data cursorData = Cyrotor.Mercury.Interop.Snapshots.BattleExternalSupportCursorSnapshot.PresentationData;
			Cyrotor.Mercury.Simulation.SimulationEntityGUID selectedUnitCollectionGuid = cursorData.SelectedUnitCollectionGuid;
			int tileIndex = this.worldPosition.ToTileIndex();
			Cyrotor.Mercury.Interop.Order result = null;
			switch (cursorData.SupportType)
			{
			case Cyrotor.Mercury.Interop.DamageActionType.Artillery:
				result = new Cyrotor.Mercury.Interop.OrderArtilleryStrike(selectedUnitCollectionGuid, this.SelectedArtilleryOrMissileUnitGUID, tileIndex, cursorData.SupportType);
				break;
			case Cyrotor.Mercury.Interop.DamageActionType.Air:
			{
				Cyrotor.Mercury.Simulation.SimulationEntityGUID[] selectedUnitGuids = new Cyrotor.Mercury.Simulation.SimulationEntityGUID[presentationData.SelectedUnitCount];
				Array.Copy(presentationData.SelectedUnitGuids, selectedUnitGuids, presentationData.SelectedUnitCount);
				result = new Cyrotor.Mercury.Interop.OrderCreateAirStrike(selectedUnitCollectionGuid, tileIndex, selectedUnitGuids);
				break;
			}
			case Cyrotor.Mercury.Interop.DamageActionType.Missile:
				result = new Cyrotor.Mercury.Interop.OrderMissileStrike(selectedUnitCollectionGuid, this.SelectedArtilleryOrMissileUnitGUID, tileIndex);
				break;
			}
			return result;
		}

		private void InitTerrainDebuggingServiceIFN()
		{
			if (this.terrainDebuggingService == null)
			{
				this.terrainDebuggingService = RenderContextAccess.GetInstance<Cyrotor.Mercury.Terrain.TerrainDebuggingService>(0);
				// The layer is keyed by the runtime type name, so each cursor class draws on its
				// own layer.
				this.debugLayerID = this.terrainDebuggingService.BindDebugLayer(base.GetType().ToString());
				this.terrainPickingService = RenderContextAccess.GetInstance<Cyrotor.Mercury.Terrain.ITerrainPickingService>(0);
			}
		}

		private void RequestBombardPreview_UponCompletion()
		{
			// Cleared before anything else so a later dismiss resets the preview instead of
			// cancelling a finished ticket.
			this.requestBombardPreviewTicket = null;
			this.bombardPreviewInfo.Synchronize(this.requestBombardPreview);
			this.UpdatePreviewVisuals();
			if (this.RequestBombardPreviewChanged != null)
			{
				this.RequestBombardPreviewChanged(this.bombardPreviewInfo);
			}
		}

		private void RequestBombardPreview_UponCancel()
		{
			this.requestBombardPreviewTicket = null;
			this.ResetBombardPreviewRequest();
		}

		private void RequestBombardPreview_UponException(Exception exception)
		{
			this.requestBombardPreviewTicket = null;
			Cyrotor.Diagnostics.LogException(exception, Channel.Default);
			this.ResetBombardPreviewRequest();
		}

		private void OnDamageOrderCompleted()
		{
			if (this.TrySetNextAvailableUnit())
			{
				this.UpdatePreviewRequest(this.worldPosition);
			}
			else
			{
				this.Back();
			}
		}

		/// <summary>
		/// For artillery and missile, picks among the collection's units that are available for the
		/// action and, when the player selected units, also selected; the highest LeaderPriority
		/// wins and ties go to the smaller GUID. Example: A (priority 2, GUID 5), B (2, GUID 3) and
		/// C (1) leave B chosen with three eligible units. Air support only shows an instruction
		/// and returns true without choosing a unit.
		/// </summary>
		private bool TrySetNextAvailableUnit()
		{
			Cyrotor.Mercury.Interop.BattleExternalSupportSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.BattleExternalSupportSnapshot.PresentationData;
			Cyrotor.Mercury.Interop.BattleExternalSupportCursorSnapshot.Data cursorData = Cyrotor.Mercury.Interop.Snapshots.BattleExternalSupportCursorSnapshot.PresentationData;
			// Cleared up front so a false result leaves no stale unit selected.
			this.SelectedArtilleryOrMissileUnitGUID = Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero;
			int eligibleUnitCount = 0;
			int bestUnitIndex = -1;
			int bestLeaderPriority = -1;
			Cyrotor.Mercury.Simulation.SimulationEntityGUID bestUnitGuid = Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero;
			Cyrotor.Mercury.Simulation.SimulationEntityGUID[] availableUnitGuids = null;
			int availableUnitCount = 0;
			Cyrotor.Mercury.Interop.BattleExternalSupport battleExternalSupport;
			if (cursorData.SupportType == Cyrotor.Mercury.Interop.DamageActionType.Artillery)
			{
				int battleExternalArmySupportIndex = presentationData.GetBattleExternalArmySupportIndex(cursorData.SelectedUnitCollectionGuid);
				battleExternalSupport = presentationData.ArmySupports[battleExternalArmySupportIndex];
				availableUnitGuids = battleExternalSupport.BombardAction.AvailableUnitsGUIDs;
				availableUnitCount = battleExternalSupport.BombardAction.AvailableUnitsCount;
			}
			else if (cursorData.SupportType == Cyrotor.Mercury.Interop.DamageActionType.Missile)
			{
				int battleExternalAirSupportIndex = presentationData.GetBattleExternalAirSupportIndex(cursorData.SelectedUnitCollectionGuid);
				battleExternalSupport = presentationData.AirSupports[battleExternalAirSupportIndex];
				availableUnitGuids = battleExternalSupport.MissileStrikeAction.AvailableUnits;
				availableUnitCount = battleExternalSupport.MissileStrikeAction.AvailableUnitsCount;
			}
			else
			{
				UserInstructionWindow.ShowForCursor("%UserInstructionAirStrikeTitle");
				return true;
			}
			if (availableUnitCount > 0)
			{
				int unitCount = battleExternalSupport.UnitCount;
				for (int i = 0; i < unitCount; i++)
				{
					ref Cyrotor.Mercury.Interop.BattleExternalUnit unit = ref battleExternalSupport.Units[i];
					if (Array.IndexOf<Cyrotor.Mercury.Simulation.SimulationEntityGUID>(availableUnitGuids, unit.UnitGuid, 0, availableUnitCount) >= 0)
					{
						if (presentationData.SelectedUnitCount <= 0 || Array.IndexOf<Cyrotor.Mercury.Simulation.SimulationEntityGUID>(presentationData.SelectedUnitGuids, unit.UnitGuid, 0, presentationData.SelectedUnitCount) >= 0)
						{
							eligibleUnitCount++;
							int leaderPriority = (int)unit.LeaderPriority;
							if (leaderPriority >= bestLeaderPriority)
							{
								// Equal priority replaces the current best only when its GUID
								// compares greater than the new one, which keeps the smallest
								// GUID.
								if (leaderPriority != bestLeaderPriority || bestUnitGuid.CompareTo(unit.UnitGuid) > 0)
								{
									bestUnitIndex = i;
									bestLeaderPriority = leaderPriority;
									bestUnitGuid = unit.UnitGuid;
								}
							}
						}
					}
				}
			}
			if (bestUnitIndex < 0)
			{
				return false;
			}
			this.SelectedArtilleryOrMissileUnitGUID = bestUnitGuid;
			if (cursorData.SupportType == Cyrotor.Mercury.Interop.DamageActionType.Artillery)
			{
				// The helpers receive the count of all eligible units, not only the one chosen.
				BombardmentCursorHelper.ArmyBombardCursor_NextAvailableUnitChanged(eligibleUnitCount);
			}
			else if (cursorData.SupportType == Cyrotor.Mercury.Interop.DamageActionType.Missile)
			{
				BombardmentCursorHelper.SquadronMissileStrikeCursor_NextAvailableUnitChanged(eligibleUnitCount);
			}
			return true;
		}
	}
}
