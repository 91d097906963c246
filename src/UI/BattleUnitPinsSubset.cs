/*
 * Shows pins over the units of the battle that the current battle report cursor points at, and
 * owns two pools of pustule status items that unit pins borrow and return. BindCursor captures the
 * cursor, its battle, the selection events of unit or participant cursors, and the battle screen's
 * preview event; UnbindCursor detaches all of these and clears the fields. Battle actions, preview
 * changes and battle reference changes call Dirtyfy, and Refresh then feeds the battle's AllUnits
 * to the base class and reapplies selection and highlight state. Selection events skip Refresh
 * and, while Activated, update only those two states.
 */
using System;
using System.Collections;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using UnityEngine;
using EBattleState = Cyrotor.Mercury.Interop.BattleState;

namespace Cyrotor.Mercury.UI
{
	[Serializable]
	public class BattleUnitPinsSubset : PinsSubset_Old<PresentationBattleUnit>
	{
		[SerializeField]
		private float pinLineHeightFactor = 3500;

		#region Artefact pustule pins
		[Header("Pustules")]

		[SerializeField]
		private UITransform pustuleStatusPoolTransform;
		[SerializeField]
		private PrefabReference pustuleStatusPrefab = null;

		[SerializeField]
		private UITransform pustuleStatusesPoolTransform;
		[SerializeField]
		private PrefabReference pustuleMultipleStatusesPrefab = null;
		#endregion

		/// <summary>
		/// The battle whose units are pinned. BindCursor sets it, PresentationBattle_ActionExecuted
		/// replaces it and UnbindCursor clears it. Refresh and PinMustBeShown do nothing while it
		/// is null.
		/// </summary>
		private PresentationBattle presentationBattle = null;
		private BattleReportCursor battleReportCursor = null;
		/// <summary>
		/// Set only when the bound report cursor is also a BattleUnitCursor; the participant cursor
		/// field below works the same way for its subtype.
		/// </summary>
		private BattleUnitCursor battleUnitCursor = null;
		private BattleReportParticipantCursor battleReportParticipantCursor = null;
		/// <summary>
		/// Looked up once the presentation starts; BindCursor subscribes to its
		/// BattleActionPreviewChanged event and dereferences it without a null check.
		/// </summary>
		private BattleScreen battleScreen = null;

		#region Artefact pustule pins

		private Pool<BattleUnitPin_PustuleStatusItem> pustuleStatusItemPool = new Pool<BattleUnitPin_PustuleStatusItem>();
		private Pool<BattleUnitPin_PustuleMultipleStatusesItem> pustuleMultipleStatusesItemsPool = new Pool<BattleUnitPin_PustuleMultipleStatusesItem>();

		#endregion

		public override bool AlwaysActivated
		{
			get { return false; }
		}

		protected override bool RefreshEvenIfCameraNotMoving
		{
			get { return true; }
		}

		public override void OnCursorChange (Presentation.Cursor cursor)
		{
			base.OnCursorChange (cursor);

			BindCursor ();

			Dirtyfy ();
		}

		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();

			battleScreen = WindowsUtils.GetWindow<BattleScreen>();
		}

		public override void OnPresentationShuttingDown()
		{
			battleScreen = null;

			SetPresentationInfo(null, int.MaxValue);
			base.OnPresentationShuttingDown();
		}

		public override bool IsReadyForActivation()
		{
			// Activation waits until the game snapshot has been refreshed since startup, because
			// PinMustBeShown reads the local empire info from it.
			return Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted;
		}

		#region Artefact pustule pins
		public BattleUnitPin_PustuleStatusItem GetOrCreatePustuleStatusItem(UITransform parent)
		{
			// Get free pustule status pin
			BattleUnitPin_PustuleStatusItem battleUnitPin_PustuleStatus = this.pustuleStatusItemPool.GetOrCreateItem();
			// Reparents only when the parent differs, so an item already under the requested
			// parent keeps its transform untouched.
			if (battleUnitPin_PustuleStatus.UITransform.Parent != parent)
			{
				battleUnitPin_PustuleStatus.transform.SetParent(parent.transform);
			}

			return battleUnitPin_PustuleStatus;
		}

		public void ReleasePustuleStatusItem(BattleUnitPin_PustuleStatusItem item)
		{
			// The item is hidden and unbound before it returns to the pool, then moved back under
			// the pool's transform so it no longer follows the pin it served.
			item.Hide(false);
			item.Unbind();

			this.pustuleStatusItemPool.ReleaseItem(item);
			item.transform.SetParent(this.pustuleStatusPoolTransform.transform);
		}

		public BattleUnitPin_PustuleMultipleStatusesItem GetOrCreatePustuleMultipleStatusesItem(UITransform parent)
		{
			// Get free pustule status pin
			BattleUnitPin_PustuleMultipleStatusesItem battleUnitPin_PustuleStatuses = this.pustuleMultipleStatusesItemsPool.GetOrCreateItem();
			if (battleUnitPin_PustuleStatuses.UITransform.Parent != parent)
			{
				battleUnitPin_PustuleStatuses.transform.SetParent(parent.transform);
			}

			return battleUnitPin_PustuleStatuses;
		}

		public void ReleasePustuleMultipleStatusesItem(BattleUnitPin_PustuleMultipleStatusesItem item)
		{
			item.Hide(false);
			item.Unbind();

			this.pustuleMultipleStatusesItemsPool.ReleaseItem(item);
			item.transform.SetParent(this.pustuleStatusesPoolTransform.transform);
		}
		#endregion

		#region UIBehaviour
		protected override IEnumerator DoPostLoad()
		{
			yield return base.DoPostLoad();

			#region Artefact pustule pins
			this.pustuleStatusItemPool.Load(this.pustuleStatusPoolTransform, this.pustuleStatusPrefab,
			                                LoadPustuleStatusItem, UnloadPustuleStatusItem);
			// Creates six single-status and three multiple-statuses items up front;
			// GetOrCreateItem supplies more when they run out.
			this.pustuleStatusItemPool.ReserveItems(6);

			this.pustuleMultipleStatusesItemsPool.Load(this.pustuleStatusesPoolTransform, this.pustuleMultipleStatusesPrefab,
			                                           LoadPustuleMultipleStatusesItem, UnloadPustuleMultipleStatusesItem);

			this.pustuleMultipleStatusesItemsPool.ReserveItems(3);
			#endregion
		}

		protected override void PreUnload()
		{
			#region Artefact pustule pins
			// Pools are unloaded before base.PreUnload, the reverse of DoPostLoad, where they load
			// after base.DoPostLoad.
			this.pustuleStatusItemPool.Unload();
			this.pustuleMultipleStatusesItemsPool.Unload();
			#endregion

			base.PreUnload();
		}

		protected override void OnActivated()
		{
			base.OnActivated();

			Dirtyfy();
		}

		protected override void OnDeactivated()
		{
			// Drops every event subscription on deactivation; a later OnCursorChange binds again.
			UnbindCursor();

			base.OnDeactivated();
		}
		#endregion

		#region Overriding PinsSubset_Old
		protected override void Refresh()
		{
			if (presentationBattle == null)
			{
				return;
			}

			// A null AllUnits counts as zero units. With no battle or no units, Refresh returns
			// without touching the current pin data.
			int numberOfUnits = presentationBattle.AllUnits?.Count ?? 0;
			if (numberOfUnits <= 0)
			{
				return;
			}

			SetPresentationInfo(presentationBattle.AllUnits, int.MaxValue);

			// Selection and highlight are reapplied after SetPresentationInfo, since pins may now
			// be bound to different units.
			RefreshSelectedBattleUnit();
			RefreshHighlightedUnits();
		}

		protected override bool PinMustBeShown(PresentationBattleUnit presentationInfo, int index)
		{
			if (presentationInfo == null || presentationInfo.SimulationEntityGuid == 0ul)
			{
				return false;
			}

			if (this.presentationBattle == null)
			{
				return false;
			}

			// Hide battle unit depending on battle state
			if (!presentationBattle.IsBattleStateValidForSelection)
			{
				return false;
			}

			// If local empire should only see its units
			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			// Relies on the enum order: for any state up to and including BattleCalculation, units
			// of other empires are hidden and only the local empire's own units get pins.
			if ((EBattleState)presentationBattle.CurrentBattleState <= EBattleState.BattleCalculation && presentationInfo.EmpireIndex != localEmpireIndex)
			{
				return false;
			}

			// Hide battle unit depending on visibility
			var tileIndex = presentationInfo.BattleUnitInfoRef.WorldPosition.ToTileIndex();
			if (!Presentation.Presentation.PresentationVisibilityController.IsTileVisible(tileIndex))
			{
				return false;
			}

			// Hide dead battle units
			var bui = presentationInfo.BattleUnitInfo;
			// Only Idle units keep a pin; any other unit state hides it.
			if (bui.BattleUnitState != BattleUnitState.Idle)
			{
				return false;
			}

			// Don't show if camoed enemy, and maybe not even detected
			var av = presentationInfo.BattleUnitInfoRef;
			// An enemy stealth unit stays hidden unless its tile is detected, in addition to the
			// visibility check above.
			if (av.IsStealth && presentationInfo.EmpireIndex != localEmpireIndex && !Presentation.Presentation.PresentationVisibilityController.IsTileDetected(tileIndex))
			{
				return false;
			}

			// Compute normalized position
			var camera = CameraGraphicService.Camera;
			Vector3 worldPos = PositioningUtils.ComputePawnsPinPosition(presentationInfo);
			Vector2 normalizedPosition = PositioningUtils.ComputeScreenPosition(ref worldPos, camera);
			// The distance is measured from the pin's world point to the camera, while the battle
			// subsets get theirs from PositioningUtils.
			var distToCam = Vector3.Distance(worldPos, camera.transform.position);

			Vector2 pinSize = defaultPinWidthAndHeightWithoutLine;
			pinSize.y += pinLineHeightFactor / distToCam;

			// Final test point at the end as it's the most expensive one
			return PositioningUtils.IsPinInsideScreen(normalizedPosition, pinSize);
		}

		protected override void RefreshPinPosition(Pin<PresentationBattleUnit> pin, int index)
		{
			BattleUnitPin battleUnitPin = (BattleUnitPin) pin;

			var camera = CameraGraphicService.Camera;
			Vector3 worldPos = PositioningUtils.ComputePawnsPinPosition(battleUnitPin.PresentationInfo);
			Vector2 normalizedPosition = PositioningUtils.ComputeScreenPosition(ref worldPos, camera);
			
			var distToCam = Vector3.Distance(worldPos, camera.transform.position);
			
			// Uses the same formula as the visibility test, so the height that was tested matches
			// the line that is drawn.
			battleUnitPin.PinLine.Height = pinLineHeightFactor / distToCam;
			battleUnitPin.UITransform.Position2D = normalizedPosition;
		}

		protected override int ComputeRowIndex(PresentationBattleUnit info, int index)
		{
			// Units are ordered by their own row, with no averaging as for battles.
			return info.WorldPosition.Row;
		}
		#endregion

		private void RefreshSelectedBattleUnit ()
		{
			var battleUnitCursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as BattleUnitCursor;
			// Without a BattleUnitCursor, every pin is deselected.
			bool visible = battleUnitCursor != null;

			int c =  this.pins.Count;
			for (int i = 0; i < c; i++)
			{
				BattleUnitPin battleUnitPin = this.pins.Data[i] as BattleUnitPin;
				if (battleUnitPin == null)
				{
					continue;
				}

				if (visible && battleUnitPin.PresentationInfo.SimulationEntityGuid == battleUnitCursor.BattleUnitGuid)
				{
					battleUnitPin.SelectBattleUnit (true);
				}
				else
				{
					battleUnitPin.SelectBattleUnit (false);
				}
			}
		}

		private void RefreshHighlightedUnits()
		{
			int count = this.pins.Count;

			var battleUnitCursor = (Presentation.Presentation.PresentationCursorController.CurrentCursor as BattleUnitCursor);

			// Acts only when there is a BattleUnitCursor: each pin whose unit GUID differs from
			// the cursor's loses its highlight and its UI hover feedback, and the matching pin is
			// left as it is.
			if (battleUnitCursor != null)
			{
				for (int i = 0; i < count; i++)
				{
					BattleUnitPin battleUnitPin = this.pins.Data[i] as BattleUnitPin;
					if (battleUnitPin == null)
					{
						continue;
					}

					if (battleUnitPin.PresentationInfo.BattleUnitInfoRef.BattleUnitGuid != battleUnitCursor.BattleUnitGuid)
					{
						battleUnitPin.HighlightBattleUnit(false, false);
						battleUnitPin.PresentationInfo.PresentationEntityFeedback.SetHovered(false, PresentationEntityFeedback.ActivationFlags.UI);
					}
				}
			}
		}

		private void BindCursor (bool forceUnbind = false)
		{
			Presentation.Cursor currentCursor = Presentation.Presentation.PresentationCursorController.CurrentCursor;
			BattleReportCursor battleReportCursor = (Presentation.Presentation.PresentationCursorController.CurrentCursor as BattleReportCursor);

			// Unbinds when the cursor's runtime type changes (for example from BattleUnitCursor to
			// BattleReportParticipantCursor on the same battle), when the stored battle GUID
			// differs from the cursor's (a bound battle against no report cursor counts as
			// different), or when unbinding is forced.
			if ((currentCursor is BattleReportCursor && currentCursor.GetType() != this.battleReportCursor?.GetType())
				|| this.presentationBattle?.BattleGuid != battleReportCursor?.BattleGuid || forceUnbind)
			{
				// Unbind if cursor changes
				UnbindCursor ();
			}

			if (battleReportCursor == null)
			{
				// We don't update if the cursor isn't a BattleReport
				return;
			}

			this.battleReportCursor = battleReportCursor;
			this.battleReportCursor.BattleReferenceChanged += BattleReportCursor_BattleReferenceChanged;

			// Update battle
			this.presentationBattle = this.battleReportCursor.Battle;
			// Takes the battle from the cursor; its ActionExecuted event then triggers refreshes.
			this.presentationBattle.ActionExecuted += PresentationBattle_ActionExecuted;

			this.battleScreen.BattleActionPreviewChanged += BattleScreen_BattleActionPreviewChanged;
			
			// Both casts start from the bound report cursor, so each succeeds only when the cursor
			// is of that subtype.
			this.battleUnitCursor = this.battleReportCursor as BattleUnitCursor;
			if (this.battleUnitCursor != null)
			{
				this.battleUnitCursor.SelectedBattleUnitChanged += BattleUnitCursor_SelectedBattleUnitChanged;
			}

			// Compitant Cursor
			this.battleReportParticipantCursor = this.battleReportCursor as BattleReportParticipantCursor;
			if (this.battleReportParticipantCursor != null)
			{
				this.battleReportParticipantCursor.SelectedParticipantChanged += BattleReportParticipantCursor_SelectedParticipantChanged;
			}
		}

		private void UnbindCursor ()
		{
			// Each field is checked before its handler is removed and is then nulled, so a second
			// call finds nothing left to detach; battleScreen itself is kept.
			if (battleScreen != null)
			{
				battleScreen.BattleActionPreviewChanged -= BattleScreen_BattleActionPreviewChanged;
			}

			if (this.presentationBattle != null)
			{
				this.presentationBattle.ActionExecuted -= PresentationBattle_ActionExecuted;
				this.presentationBattle = null;
			}
			
			if (this.battleUnitCursor != null)
			{
				this.battleUnitCursor.SelectedBattleUnitChanged -= BattleUnitCursor_SelectedBattleUnitChanged;
				this.battleUnitCursor = null;
			}

			if (this.battleReportParticipantCursor != null)
			{
				this.battleReportParticipantCursor.SelectedParticipantChanged -= BattleReportParticipantCursor_SelectedParticipantChanged;
				this.battleReportParticipantCursor = null;
			}

			if (this.battleReportCursor != null)
			{
				// Unregister the battleReportCursor if any
				this.battleReportCursor.BattleReferenceChanged -= BattleReportCursor_BattleReferenceChanged;
				this.battleReportCursor = null;
			}
		}

		private void LoadPustuleStatusItem(BattleUnitPin_PustuleStatusItem item)
		{
			item.LoadIfNecessary();
			item.PostLoad();
			// A new pooled item is loaded, post-loaded and passed to Hide with true before its
			// first use.
			item.Hide(true);
		}

		private void UnloadPustuleStatusItem(BattleUnitPin_PustuleStatusItem item)
		{
			item.PreUnload();
		}

		private void LoadPustuleMultipleStatusesItem(BattleUnitPin_PustuleMultipleStatusesItem item)
		{
			item.LoadIfNecessary();
			item.PostLoad();
			item.Hide(true);
		}
		
		private void UnloadPustuleMultipleStatusesItem(BattleUnitPin_PustuleMultipleStatusesItem item)
		{
			item.PreUnload();
		}

		private void PresentationBattle_ActionExecuted (PresentationBattle presentationBattle)
		{
			// Stores whichever battle the event passes; a null battle clears the field and skips
			// Dirtyfy.
			this.presentationBattle = presentationBattle;

			if (this.presentationBattle == null)
			{
				return;
			}

			Dirtyfy ();
		}
		
		private void BattleScreen_BattleActionPreviewChanged()
		{
			Dirtyfy();
		}

		private void BattleUnitCursor_SelectedBattleUnitChanged(SimulationEntityGUID battleGUID, SimulationEntityGUID battleUnitGUID)
		{
			// Selection changes are ignored while deactivated; OnActivated calls Dirtyfy, and
			// Refresh reapplies both states.
			if (Activated)
			{
				RefreshHighlightedUnits();
				RefreshSelectedBattleUnit();
			}
		}

		private void BattleReportParticipantCursor_SelectedParticipantChanged (SimulationEntityGUID battleGUID, SimulationEntityGUID participantGUID)
		{
			if (Activated)
			{
				RefreshHighlightedUnits();
				RefreshSelectedBattleUnit();
			}
		}

		private void BattleReportCursor_BattleReferenceChanged (PresentationBattle presentationBattle)
		{
			// Forced rebinding detaches the old battle and cursor events and captures the cursor's
			// new Battle before Dirtyfy.
			BindCursor (true);

			Dirtyfy();
		}
	}
}
