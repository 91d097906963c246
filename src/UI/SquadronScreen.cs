/*
 * Window for the squadron under the current squadron cursor, made of a header, a unit list, an
 * actions panel and a panel for the selected units. Cursor-snapshot changes and god-mode toggles
 * only mark the window dirty. Refresh then rebinds the panels when the squadron changes, rebuilds
 * the sorted and selected unit lists and fits the unit list's height. Unit selection is read and
 * written through the current cursor when it is a BaseSquadronCursor. Static helpers cycle through
 * the local empire's squadrons, moving the cursor and centring the camera.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;


namespace Cyrotor.Mercury.UI
{
	public class SquadronScreen : GameWindow, IMilitaryForceScreen, IUIInputDeviceDependent
	{
		public float MaximumHeight { get { return PositioningUtils.GetRightSelectionWindowMaximumHeight(UITransform.TopAnchor, UITransform.BottomAnchor); } }

		UITransform IMilitaryForceScreen.UITransform { get { return UITransform; } }
		ListOfStruct<UnitInfo> IMilitaryForceScreen.SortedUnitInfos { get { return this.sortedUnitInfos; } }
		ListOfStruct<UnitInfo> IMilitaryForceScreen.SelectedUnitInfos { get { return this.selectedUnitInfos; } }

		/// <summary>
		/// Does nothing unless the current cursor is a BaseSquadronCursor. Both branches pass the
		/// Unique activation flag.
		/// </summary>
		void IMilitaryForceScreen.SelectUnit(SimulationEntityGUID unitGUID, bool selected)
		{
			BaseSquadronCursor cursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as BaseSquadronCursor;

			if (cursor != null)
			{
				if (selected)
				{
					cursor.SelectUnit(unitGUID, SquadronCursorSnapshot.ActivationFlags.Unique);
				}
				else
				{
					cursor.UnselectUnit(unitGUID, SquadronCursorSnapshot.ActivationFlags.Unique, true);
				}
			}
		}

		/// <summary>
		/// Linear search by GUID, so the result is a position in SortedUnitInfos. It returns -1 for
		/// an invalid GUID, a null list or no match.
		/// </summary>
		int IMilitaryForceScreen.IndexOfUnitInfo(SimulationEntityGUID unitGUID)
		{
			if (!unitGUID.IsValid)
			{
				return -1;
			}

			for (int count = this.sortedUnitInfos?.Length ?? 0, i = 0; i < count; i++)
			{
				ref readonly UnitInfo unitInfo = ref this.sortedUnitInfos.Data[i];
				if (unitGUID == unitInfo.SimulationEntityGUID)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// False for an invalid GUID or when the current cursor is not a squadron cursor.
		/// </summary>
		bool IMilitaryForceScreen.IsUnitSelected(SimulationEntityGUID unitGUID)
		{
			if (!unitGUID.IsValid)
			{
				return false;
			}

			BaseSquadronCursor cursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as BaseSquadronCursor;

			if (cursor == null)
			{
				return false;
			}

			return cursor.IsSelected(unitGUID);
		}

		void IUIInputDeviceDependent.OnInputDeviceChanged()
		{
			// Update the action panel
			this.squadronActionsPanel.Dirtyfy();

			// Update the unit list
			this.militaryForceManagementPanel.Refresh(Interop.Snapshots.SquadronCursorSnapshot.PresentationData, this.sortedUnitInfos);
		}

		public override IEnumerator OnPresentationStarted()
		{
			// Subscribes only after base startup finishes. OnPresentationShuttingDown removes the
			// same handlers before base shutdown.
			yield return base.OnPresentationStarted();

			Interop.Snapshots.SquadronCursorSnapshot.PresentationDataChanged += this.SquadronCursorSnapshot_PresentationDataChanged;
			Presentation.GodMode.Toggled += this.GodMode_Toggled;

			this.militaryForceManagementPanel.OnPresentationStarted();
		}

		public override void OnPresentationShuttingDown()
		{
			Interop.Snapshots.SquadronCursorSnapshot.PresentationDataChanged -= this.SquadronCursorSnapshot_PresentationDataChanged;
			Presentation.GodMode.Toggled -= this.GodMode_Toggled;

			this.militaryForceManagementPanel.OnPresentationShuttingDown();

			base.OnPresentationShuttingDown();
		}

		/// <summary>
		/// The unit list, header and unit panel get the event in that order; the first one to catch
		/// it stops the rest. An unclaimed Escape sends the cursor back, and anything else goes to
		/// the base window.
		/// </summary>
		public override bool CatchInputEvent(ref InputEvent inputEvent)
		{
			if (this.militaryForceManagementPanel.CatchNextInputEvent(ref inputEvent))
			{
				return true;
			}

			if (this.headerPanel.CatchNextInputEvent(ref inputEvent))
			{
				return true;
			}

			if (this.unitManagementPanel.CatchNextInputEvent(ref inputEvent))
			{
				return true;
			}

			if (inputEvent.IsEscapeKey())
			{
				Presentation.Presentation.PresentationCursorController.CurrentCursor.Back();
				return true;
			}

			return base.CatchInputEvent(ref inputEvent);
		}

		/// <summary>
		/// Wraps around the sorted squadron list. With 5 squadrons and the current one at index 4,
		/// delta +1 gives 5, then +5 = 10, and 10 % 5 = 0, the first squadron. At index 0, delta -1
		/// gives -1 + 5 = 4, so adding count keeps a step of -1 non-negative. It fails when there
		/// is no squadron cursor, the list is empty, or the chosen GUID has no snapshot index
		/// (logged).
		/// </summary>
		internal static bool TryGetNextSquadron(int delta, out SquadronInfo squadronInfo)
		{
			squadronInfo = default(SquadronInfo);

			SquadronCursor cursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as SquadronCursor;
			if (cursor == null)
			{
				return false;
			}

			SimulationEntityGUID[] guids = Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.SortedSquadronGUIDs;
			int count = Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.SortedSquadronGUIDsLength;
			if (count <= 0)
			{
				return false;
			}

			// If the cursor's squadron is not in the list, IndexOf gives -1, so delta +1 lands on
			// index 0.
			int squadronIndex = Array.IndexOf(guids, cursor.EntityGUID) + delta;
			squadronIndex += count;
			squadronIndex %= count;

			int index;
			if (!Interop.Snapshots.GameSnapshot.PresentationData.TryGetIndexForSquadron(guids[squadronIndex], out index))
			{
				Diagnostics.LogError("Couldn't find index for Squadron with GUID {0}", guids[squadronIndex]);
				return false;
			}

			squadronInfo = Interop.Snapshots.GameSnapshot.PresentationData.SquadronInfo[index];
			return true;
		}

		/// <summary>
		/// Moves the cursor and camera only when a next squadron was found.
		/// </summary>
		internal static void PickNextSquadron(int delta)
		{
			SquadronInfo squadronInfo = new SquadronInfo();
			if (TryGetNextSquadron(delta, out squadronInfo))
			{
				ZoomAndSelectSquadron(ref squadronInfo);
			}
		}

		/// <summary>
		/// Switches the cursor's entity, then centres the camera on the squadron's tile; does
		/// nothing without a SquadronCursor.
		/// </summary>
		internal static void ZoomAndSelectSquadron(ref SquadronInfo squadronInfo)
		{
			SquadronCursor cursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as SquadronCursor;

			if (cursor == null)
			{
				return;
			}

			cursor.ChangeEntity(squadronInfo.SimulationEntityGUID);
			Presentation.Presentation.PresentationCameraController.CenterCameraAt(squadronInfo.TileIndex);
		}

		/// <summary>
		/// Each panel gets this screen after the base post-load; PreUnload releases them before the
		/// base does.
		/// </summary>
		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();

			this.headerPanel.PostLoad(this);
			this.militaryForceManagementPanel.PostLoad(this);
			this.squadronActionsPanel.PostLoad(this);
			this.unitManagementPanel.PostLoad(this);
		}

		protected override void PreUnload()
		{
			this.headerPanel.PreUnload();
			this.militaryForceManagementPanel.PreUnload();
			this.squadronActionsPanel.PreUnload();
			this.unitManagementPanel.PreUnload();

			base.PreUnload();
		}

		protected override bool IsReadyForShowing()
		{
			// Showing waits until the cursor snapshot has refreshed at least once since start, so
			// the first bind reads current data.
			return base.IsReadyForShowing() && Interop.Snapshots.SquadronCursorSnapshot.HasBeenRefreshedSinceStarted;
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);

			// Panels are bound before they are shown and before RefreshNow fills them.
			this.BindPanels();
			this.militaryForceManagementPanel.Show(instant);
			this.unitManagementPanel.Show(instant);

			this.RefreshNow();
		}

		protected override void OnBeginHide(bool instant)
		{
			this.UnbindPanels();
			this.militaryForceManagementPanel.Hide(instant);
			this.unitManagementPanel.Hide(instant);

			base.OnBeginHide(instant);
		}
		protected override void OnEndHide(bool instant)
		{
			this.militaryForceManagementPanel.Clear();
			// With the GUID reset, the first Refresh after the next show sees a changed squadron
			// and rebinds the panels.
			this.previousSquadronGUID = SimulationEntityGUID.Zero;

			base.OnEndHide(instant);
		}

		protected override void Refresh()
		{
			base.Refresh();

			SquadronCursorSnapshot.Data squadronData = Interop.Snapshots.SquadronCursorSnapshot.PresentationData;

			// An invalid cursor GUID skips every panel update, leaving the previous contents.
			if (!squadronData.EntityGUID.IsValid)
			{
				return;
			}

			// Panels are rebound only on a squadron switch; the GUID is recorded after rebinding.
			if (this.previousSquadronGUID != squadronData.EntityGUID)
			{
				this.UnbindPanels();
				this.BindPanels();

				this.previousSquadronGUID = squadronData.EntityGUID;
			}

			this.headerPanel.Refresh(squadronData);

			// Must run before the two panel refreshes, which read the rebuilt sorted and selected
			// lists.
			this.CollectAndSortUnitInfos(squadronData);
			this.militaryForceManagementPanel.Refresh(squadronData, this.sortedUnitInfos);

			this.unitManagementPanel.Refresh(squadronData, this.selectedUnitInfos);

			// The actions panel is marked dirty only for the local empire's squadron while it is
			// shown. Its visibility is updated with ownership on every refresh.
			bool isLocalEmpire = Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == squadronData.EmpireIndex;
			if (isLocalEmpire && this.squadronActionsPanel.Shown)
			{
				this.squadronActionsPanel.Dirtyfy();
			}
			this.squadronActionsPanel.UpdateVisibility(isLocalEmpire, false);

			// The unit list gets what it wants, capped by the room left above the unit panel.
			// Example: maximum 800, list Y 100, unit panel wanting 250 leaves 800 - 350 = 450. A
			// list wanting 600 gets 450, and one wanting 300 gets 300.
			float preferedBackgroundHeight = this.MaximumHeight;
			float unitPanelWantedHeight = this.unitManagementPanel.GetWantedHeight();
			float wantedBackgroundHeight = preferedBackgroundHeight - (this.militaryForceManagementPanel.UITransform.Y + unitPanelWantedHeight);
			float wantedHeight = this.militaryForceManagementPanel.GetWantedHeight();
			this.militaryForceManagementPanel.UITransform.Height = Mathf.Min(wantedHeight, wantedBackgroundHeight);
		}

		[SerializeField]
		private float backgroundHeightOffset = 25;

		[Header("Content")]
		[SerializeField]
		private SquadronScreen_HeaderPanel headerPanel = null;
		[SerializeField]
		private SquadronScreen_SquadronManagementPanel militaryForceManagementPanel = null;
		[SerializeField]
		private SquadronScreen_SquadronActionsPanel squadronActionsPanel = null;
		[SerializeField]
		private SquadronScreen_UnitManagementPanel unitManagementPanel = null;

		/// <summary>
		/// Both lists are reused across refreshes and cleared before refilling.
		/// </summary>
		private ListOfStruct<UnitInfo> sortedUnitInfos = new ListOfStruct<UnitInfo>();
		private ListOfStruct<UnitInfo> selectedUnitInfos = new ListOfStruct<UnitInfo>();
		/// <summary>
		/// Zero means no squadron is bound yet, so the next valid GUID triggers a rebind.
		/// </summary>
		private SimulationEntityGUID previousSquadronGUID = SimulationEntityGUID.Zero;

		private void BindPanels()
		{
			SquadronCursorSnapshot.Data squadronCursorData = Interop.Snapshots.SquadronCursorSnapshot.PresentationData;
			this.headerPanel.Bind(squadronCursorData);
			this.militaryForceManagementPanel.Bind(squadronCursorData);
			this.unitManagementPanel.Bind(squadronCursorData);
		}

		private void UnbindPanels()
		{
			this.headerPanel.Unbind();
			this.militaryForceManagementPanel.Unbind(false);
			this.unitManagementPanel.Unbind();
		}

		/// <summary>
		/// Units with invalid GUIDs are dropped. Stealth units are also dropped when the squadron's
		/// tile is undetected and the squadron is not the local empire's. The rest are sorted with
		/// the unit comparer. The selected list is then built in that sorted order by matching the
		/// cursor's selected GUIDs, so a selected unit that was filtered out never appears in it.
		/// </summary>
		private void CollectAndSortUnitInfos(SquadronCursorSnapshot.Data squadronData)
		{
			this.sortedUnitInfos.Clear();

			int localEmpireIndex = Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			bool shouldHideStealth = !Presentation.Presentation.PresentationVisibilityController.IsTileDetected(squadronData.TileIndex) && (localEmpireIndex != squadronData.EmpireIndex);

			for (int i = 0, count = squadronData.UnitInfo.Length; i < count; i++)
			{
				ref UnitInfo unitInfo = ref squadronData.UnitInfo[i];
				if (unitInfo.SimulationEntityGUID.IsValid)
				{
					if (!shouldHideStealth || !unitInfo.IsStealth)
					{
						this.sortedUnitInfos.Add(ref unitInfo);
					}
				}
			}

			// Sort it
			this.sortedUnitInfos.Sort(Utils.GameUtils.Comparers.CompareUnitInfoRef);

			// Grab selected UnitInfos
			BaseSquadronCursor cursor = (Presentation.Presentation.PresentationCursorController.CurrentCursor as BaseSquadronCursor);
			this.selectedUnitInfos.Clear();

			int selectedUnitCount = cursor.SelectedUnitCount;
			for (int i = 0, count = this.sortedUnitInfos.Length; i < count; i++)
			{
				ref UnitInfo unitInfo = ref this.sortedUnitInfos.Data[i];

				for (int j = 0; j < selectedUnitCount; j++)
				{
					if (unitInfo.SimulationEntityGUID == cursor.SelectedUnits[j])
					{
						this.selectedUnitInfos.Add(ref unitInfo);
					}
				}
			}
		}

		/// <summary>
		/// Marks the window dirty rather than refreshing at once, so several changes can share one
		/// later refresh.
		/// </summary>
		private void SquadronCursorSnapshot_PresentationDataChanged()
		{
			this.Dirtyfy();
		}

		private void GodMode_Toggled(bool toggled)
		{
			this.Dirtyfy();
		}
	}
}
