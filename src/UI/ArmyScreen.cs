/*
 * Shows the army that the current army cursor points at. On presentation start it subscribes to
 * army cursor snapshot changes and god mode toggles, and either one only marks the window dirty.
 * The next Refresh rebinds the panels if the army changed, rebuilds the sorted and selected unit
 * lists, feeds the panels and sizes the force panel to the space that is left. Static helpers step
 * through the local empire's sorted army GUIDs and move the cursor and camera to the chosen army.
 * Input goes to the header, force and unit panels in turn, then Escape, then the base window.
 */
using System;
using System.Collections;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Input;
using Cyrotor.UI.Windows;
using Cyrotor.Graphics.Scenes;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class ArmyScreen : GameWindow, IMilitaryForceScreen, IUIInputDeviceDependent
	{
		/// <summary>
		/// The mercenary panel stays hidden while the checked action's failure flags contain either
		/// of these bits.
		/// </summary>
		private static readonly ArmyActionFailureFlags HideMercenaryPanelCondition = ArmyActionFailureFlags.CannotParticipateInMilitaryConflict | ArmyActionFailureFlags.CannotControlMilitaryForce;

		[Header("Content")]
		[SerializeField]
		private ArmyScreen_HeaderPanel headerPanel;

		[SerializeField]
		private ArmyScreen_ArmyActionsPanel armyActionsPanel;

		[SerializeField]
		private ArmyScreen_MilitaryForceManagementPanel militaryForceManagementPanel;

		[SerializeField]
		private ArmyScreen_MercenaryManagementPanel armyScreenMercenaryManagementPanel;

		[SerializeField]
		private ArmyScreen_UnitManagementPanel unitManagementPanel;

		[SerializeField]
		private float backgroundHeightOffset = 25f;

		/// <summary>
		/// Units of the shown army that have a valid GUID, minus any stealth units being hidden,
		/// sorted by the shared comparer. Every Refresh rebuilds this list.
		/// </summary>
		private ListOfStruct<UnitInfo> sortedUnitInfos = new ListOfStruct<UnitInfo>();

		/// <summary>
		/// The entries of sortedUnitInfos whose GUIDs are in the cursor's selection, kept in sorted
		/// order.
		/// </summary>
		private ListOfStruct<UnitInfo> selectedUnitInfos = new ListOfStruct<UnitInfo>();

		/// <summary>
		/// GUID of the army the panels were last bound to. OnEndHide resets it to Zero, so the
		/// first Refresh after showing again unbinds and rebinds the panels.
		/// </summary>
		private SimulationEntityGUID previousArmyGUID = SimulationEntityGUID.Zero;

		public ArmyScreen_HeaderPanel HeaderPanel => headerPanel;

		public ArmyScreen_ArmyActionsPanel ArmyActionPanel => armyActionsPanel;

		UITransform IMilitaryForceScreen.UITransform => base.UITransform;

		public float MaximumHeight => PositioningUtils.GetRightSelectionWindowMaximumHeight(base.UITransform.TopAnchor, base.UITransform.BottomAnchor);

		ListOfStruct<UnitInfo> IMilitaryForceScreen.SortedUnitInfos => sortedUnitInfos;

		ListOfStruct<UnitInfo> IMilitaryForceScreen.SelectedUnitInfos => selectedUnitInfos;

		/// <summary>
		/// The selection lives on the cursor, not here. Without a BaseArmyCursor the call does
		/// nothing.
		/// </summary>
		void IMilitaryForceScreen.SelectUnit(SimulationEntityGUID unitGUID, bool selected)
		{
			if (!(Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor baseArmyCursor))
			{
				return;
			}
			if (selected)
			{
				baseArmyCursor.SelectUnit(unitGUID);
			}
			else
			{
				baseArmyCursor.UnselectUnit(unitGUID);
			}
		}

		/// <summary>
		/// Linear search that returns the position in the sorted list, not in the snapshot's unit
		/// array. It returns -1 for an invalid GUID or when no unit matches.
		/// </summary>
		int IMilitaryForceScreen.IndexOfUnitInfo(SimulationEntityGUID unitGUID)
		{
			if (!unitGUID.IsValid)
			{
				return -1;
			}
			int unitCount = sortedUnitInfos?.Length ?? 0;
			for (int i = 0; i < unitCount; i++)
			{
				ref UnitInfo unitInfo = ref sortedUnitInfos.Data[i];
				if (unitGUID == unitInfo.SimulationEntityGUID)
				{
					return i;
				}
			}
			return -1;
		}

		bool IMilitaryForceScreen.IsUnitSelected(SimulationEntityGUID unitGUID)
		{
			if (!unitGUID.IsValid)
			{
				return false;
			}
			if (!(Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor baseArmyCursor))
			{
				return false;
			}
			return baseArmyCursor.IsSelected(unitGUID);
		}

		/// <summary>
		/// Runs only while shown: it marks the actions panel dirty and refreshes the force panel
		/// with the existing unit list, without rebuilding that list.
		/// </summary>
		void IUIInputDeviceDependent.OnInputDeviceChanged()
		{
			if (base.Shown)
			{
				armyActionsPanel.Dirtyfy();
				militaryForceManagementPanel.Refresh(Snapshots.ArmyCursorSnapshot.PresentationData, sortedUnitInfos);
			}
		}

		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			// OnPresentationShuttingDown removes both of these subscriptions in the same order.
			Snapshots.ArmyCursorSnapshot.PresentationDataChanged += ArmyCursorSnapshot_PresentationDataChanged;
			GodMode.Toggled += GodMode_Toggled;
			militaryForceManagementPanel.OnPresentationStarted();
		}

		public override void OnPresentationShuttingDown()
		{
			Snapshots.ArmyCursorSnapshot.PresentationDataChanged -= ArmyCursorSnapshot_PresentationDataChanged;
			GodMode.Toggled -= GodMode_Toggled;
			militaryForceManagementPanel.OnPresentationShuttingDown();
			base.OnPresentationShuttingDown();
		}

		/// <summary>
		/// The first panel to consume the event wins. Escape goes to the cursor's Back only when no
		/// panel took it.
		/// </summary>
		public override bool CatchInputEvent(ref InputEvent inputEvent)
		{
			if (headerPanel.CatchNextInputEvent(ref inputEvent))
			{
				return true;
			}
			if (militaryForceManagementPanel.CatchNextInputEvent(ref inputEvent))
			{
				return true;
			}
			if (unitManagementPanel.CatchNextInputEvent(ref inputEvent))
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
		/// Index arithmetic wraps in both directions. With five armies, current index 4 and delta 1
		/// gives 5 + 5 = 10 % 5 = 0. Current index 0 and delta -1 gives -1 + 5 = 4. If the current
		/// army is not in the array, IndexOf gives -1, so delta 1 lands on index 0.
		/// </summary>
		internal static bool TryGetNextArmyInfoIndex(int delta, out int armyInfoIndex)
		{
			armyInfoIndex = -1;
			if (!(Presentation.Presentation.PresentationCursorController.CurrentCursor is ArmyCursor armyCursor))
			{
				return false;
			}
			SimulationEntityGUID[] sortedArmyGUIDs = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.SortedArmyGUIDs;
			int sortedArmyGUIDsLength = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.SortedArmyGUIDsLength;
			int nextArmyIndex = Array.IndexOf(sortedArmyGUIDs, armyCursor.EntityGUID) + delta;
			nextArmyIndex += sortedArmyGUIDsLength;
			nextArmyIndex %= sortedArmyGUIDsLength;
			if (!Snapshots.GameSnapshot.PresentationData.TryGetIndexForArmy((ulong)sortedArmyGUIDs[nextArmyIndex], out armyInfoIndex))
			{
				Diagnostics.LogError("Couldn't find index for army with GUID " + sortedArmyGUIDs[nextArmyIndex].ToString());
				return false;
			}
			return true;
		}

		/// <summary>
		/// The first candidate is current + delta clamped into range, and later ones step by delta
		/// with wraparound, so at most one full pass is made. With four armies, current 1 and delta
		/// 1, it checks 2, 3, 0, 1 and stops at the first army that is eligible for idle selection.
		/// At either end of the list the clamp makes the current army the first candidate.
		/// </summary>
		internal static bool TryGetNextIdleArmyInfoIndex(int delta, out int armyInfoIndex)
		{
			armyInfoIndex = -1;
			if (!(Presentation.Presentation.PresentationCursorController.CurrentCursor is ArmyCursor armyCursor))
			{
				return false;
			}
			SimulationEntityGUID[] sortedArmyGUIDs = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.SortedArmyGUIDs;
			int sortedArmyGUIDsLength = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.SortedArmyGUIDsLength;
			int currentArmyIndex = Array.IndexOf(sortedArmyGUIDs, armyCursor.EntityGUID);
			int candidateArmyIndex = Mathf.Clamp(currentArmyIndex + delta, 0, sortedArmyGUIDsLength - 1);
			for (int i = 0; i < sortedArmyGUIDsLength; candidateArmyIndex = (candidateArmyIndex + delta + sortedArmyGUIDsLength) % sortedArmyGUIDsLength, i++)
			{
				if (Snapshots.GameSnapshot.PresentationData.TryGetIndexForArmy((ulong)sortedArmyGUIDs[candidateArmyIndex], out var result))
				{
					ref ArmyInfo armyInfo = ref Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data[result];
					if (!Utils.GameUtils.MilitaryForce.IsEligibleToIdleSelection(ref armyInfo))
					{
						continue;
					}
					armyInfoIndex = result;
					break;
				}
				else
				{
					Diagnostics.LogError("Couldn't find index for army with GUID " + sortedArmyGUIDs[candidateArmyIndex].ToString());
				}
			}
			// Success needs a match that is not the current army, so finding only the current one
			// counts as failure.
			return armyInfoIndex != -1 && candidateArmyIndex != currentArmyIndex;
		}

		internal static void SelectNextArmy(int delta)
		{
			if (TryGetNextArmyInfoIndex(delta, out var armyInfoIndex))
			{
				TryZoomAndSelectArmy(armyInfoIndex);
			}
		}

		/// <summary>
		/// When no other idle army is found, the default cursor replaces the army cursor.
		/// </summary>
		internal static void SelectNextIdleArmy(int delta)
		{
			if (TryGetNextIdleArmyInfoIndex(delta, out var armyInfoIndex))
			{
				TryZoomAndSelectArmy(armyInfoIndex);
			}
			else
			{
				Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
			}
		}

		/// <summary>
		/// Does nothing when there are no armies or the first GUID has no info index.
		/// </summary>
		internal static void SelectFirstArmy()
		{
			if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.SortedArmyGUIDsLength <= 0)
			{
				return;
			}
			if (Snapshots.GameSnapshot.PresentationData.TryGetIndexForArmy((ulong)Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.SortedArmyGUIDs[0], out var armyInfoIndex))
			{
				TryZoomAndSelectArmy(armyInfoIndex);
			}
		}

		/// <summary>
		/// Returns false for a negative index or when the cursor already shows this army. Otherwise
		/// it retargets the existing ArmyCursor or switches to a new one, then centres the camera
		/// on the army's tile.
		/// </summary>
		internal static bool TryZoomAndSelectArmy(int armyInfoIndex)
		{
			if (armyInfoIndex < 0)
			{
				return false;
			}
			ref ArmyInfo armyInfo = ref Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data[armyInfoIndex];
			if (Presentation.Presentation.PresentationCursorController.CurrentCursor is ArmyCursor armyCursor)
			{
				if (armyInfo.SimulationEntityGUID == armyCursor.EntityGUID)
				{
					return false;
				}
				armyCursor.ChangeEntity(armyInfo.SimulationEntityGUID);
			}
			else
			{
				Presentation.Presentation.PresentationCursorController.ChangeToArmyCursor(armyInfo.SimulationEntityGUID);
			}
			Presentation.Presentation.PresentationCameraController.CenterCameraAt(armyInfo.TileIndex);
			return true;
		}

		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			headerPanel.PostLoad(this);
			armyActionsPanel.PostLoad(this);
			militaryForceManagementPanel.PostLoad(this);
			armyScreenMercenaryManagementPanel.PostLoad();
			unitManagementPanel.PostLoad(this);
		}

		/// <summary>
		/// Panels unload before the base, the reverse of PostLoad, where the base loads first.
		/// </summary>
		protected override void PreUnload()
		{
			headerPanel.PreUnload();
			armyActionsPanel.PreUnload();
			militaryForceManagementPanel.PreUnload();
			armyScreenMercenaryManagementPanel.PreUnload();
			unitManagementPanel.PreUnload();
			base.PreUnload();
		}

		/// <summary>
		/// Showing waits for an army cursor and for the army cursor snapshot to have refreshed
		/// since start. Armies of a minor empire also wait for the minor patronage snapshot.
		/// </summary>
		protected override bool IsReadyForShowing()
		{
			if (Presentation.Presentation.PresentationCursorController.CurrentCursor is not BaseArmyCursor)
			{
				return false;
			}
			bool isReady = base.IsReadyForShowing() && Snapshots.ArmyCursorSnapshot.HasBeenRefreshedSinceStarted;
			if (!isReady)
			{
				return false;
			}
			ArmyCursorSnapshot.Data presentationData = Snapshots.ArmyCursorSnapshot.PresentationData;
			// For a mercenary, the empire checked is the lender from MercenaryInfo; otherwise it
			// is the army's own empire.
			int empireIndex = ((presentationData.MercenaryIndex >= 0) ? Snapshots.GameSnapshot.PresentationData.MercenaryInfo[presentationData.MercenaryIndex].LenderEmpireIndex : presentationData.EmpireIndex);
			if (Utils.GameUtils.IsMinorEmpire(empireIndex))
			{
				isReady &= Snapshots.MinorPatronageSnapshot.HasBeenRefreshedSinceStarted;
			}
			return isReady;
		}

		/// <summary>
		/// Panels are bound before they are shown. OnBeginHide hides them before the base, and
		/// OnEndHide unbinds and clears them only after hiding ends.
		/// </summary>
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			BindPanels();
			militaryForceManagementPanel.Show(instant);
			unitManagementPanel.Show(instant);
		}

		protected override void OnBeginHide(bool instant)
		{
			militaryForceManagementPanel.Hide(instant);
			unitManagementPanel.Hide(instant);
			base.OnBeginHide(instant);
		}

		protected override void OnEndHide(bool instant)
		{
			UnbindPanels();
			militaryForceManagementPanel.Clear();
			previousArmyGUID = SimulationEntityGUID.Zero;
			base.OnEndHide(instant);
		}

		protected override void Refresh()
		{
			base.Refresh();
			if (Presentation.Presentation.PresentationCursorController.CurrentCursor is not BaseArmyCursor)
			{
				return;
			}
			ArmyCursorSnapshot.Data presentationData = Snapshots.ArmyCursorSnapshot.PresentationData;
			if (!presentationData.EntityGUID.IsValid)
			{
				return;
			}
			// The army changed while the screen is open, so panels are unbound instantly and
			// rebound to the new snapshot data.
			if (previousArmyGUID != presentationData.EntityGUID)
			{
				UnbindPanels(instant: true);
				BindPanels();
				previousArmyGUID = presentationData.EntityGUID;
			}
			headerPanel.Refresh(presentationData);
			// Actions are refreshed only for the local empire's armies, and the same flag decides
			// the panel's visibility.
			bool isLocalEmpireArmy = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == presentationData.EmpireIndex;
			if (isLocalEmpireArmy)
			{
				armyActionsPanel.RefreshNow();
			}
			armyActionsPanel.UpdateVisibility(isLocalEmpireArmy, false);
			CollectAndSortUnitInfos(presentationData);
			militaryForceManagementPanel.Refresh(presentationData, sortedUnitInfos);
			unitManagementPanel.Refresh(presentationData, selectedUnitInfos);
			if (ScenarioUtils.IsDiplomacyEnabled)
			{
				// The failure flags of the army action at index 14 decide visibility. The panel
				// shows only for minor-empire armies whose flags contain neither hide bit.
				ref readonly ArmyActionFailureFlags failureFlags = ref presentationData.ArmyActions[14].FailureFlags;
				int empireIndex = ((presentationData.MercenaryIndex >= 0) ? Snapshots.GameSnapshot.PresentationData.MercenaryInfo[presentationData.MercenaryIndex].LenderEmpireIndex : presentationData.EmpireIndex);
				bool showMercenaryPanel = Utils.GameUtils.IsMinorEmpire(empireIndex) && (HideMercenaryPanelCondition & failureFlags) == ArmyActionFailureFlags.OK;
				armyScreenMercenaryManagementPanel.UpdateVisibility(showMercenaryPanel, !showMercenaryPanel);
				armyScreenMercenaryManagementPanel.Dirtyfy();
			}
			// The force panel gets the height left below the maximum after its top Y and the unit
			// panel's wanted height, capped at its own wanted height. For example, maximum 800, Y
			// 100 and unit panel 300 leave 400, so a force panel wanting 500 gets 400.
			float maximumHeight = MaximumHeight;
			float wantedHeight = unitManagementPanel.GetWantedHeight();
			float availableHeight = maximumHeight - (militaryForceManagementPanel.UITransform.Y + wantedHeight);
			float forcePanelWantedHeight = militaryForceManagementPanel.GetWantedHeight();
			militaryForceManagementPanel.UITransform.Height = Mathf.Min(forcePanelWantedHeight, availableHeight);
		}

		private void BindPanels()
		{
			ArmyCursorSnapshot.Data presentationData = Snapshots.ArmyCursorSnapshot.PresentationData;
			headerPanel.Bind(presentationData);
			armyActionsPanel.Bind();
			militaryForceManagementPanel.Bind(presentationData);
			unitManagementPanel.Bind(presentationData);
		}

		private void UnbindPanels(bool instant = false)
		{
			headerPanel.Unbind();
			armyActionsPanel.Unbind();
			militaryForceManagementPanel.Unbind(instant);
			unitManagementPanel.Unbind();
		}

		private void CollectAndSortUnitInfos(ArmyCursorSnapshot.Data armyData)
		{
			sortedUnitInfos.Clear();
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			// Stealth units are hidden only when all three hold: the army's tile is not detected,
			// the army belongs to another empire and its invisibility availability is Always.
			bool hideStealthUnits = !Presentation.Presentation.PresentationVisibilityController.IsTileDetected(armyData.TileIndex) && empireIndex != armyData.EmpireIndex && armyData.InvisibilityAvailability == UnitTagAvailability.Always;
			int unitCount = armyData.UnitInfo.Length;
			for (int i = 0; i < unitCount; i++)
			{
				ref UnitInfo unitInfo = ref armyData.UnitInfo[i];
				if (!unitInfo.SimulationEntityGUID.IsValid || (hideStealthUnits && unitInfo.IsStealth))
				{
					continue;
				}
				sortedUnitInfos.Add(ref unitInfo);
			}
			sortedUnitInfos.Sort(Utils.GameUtils.Comparers.CompareUnitInfoRef);
			// Refresh has already checked for a BaseArmyCursor, so this cast yields a cursor here.
			// The nested loop compares every sorted unit with every selected GUID.
			BaseArmyCursor armyCursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as BaseArmyCursor;
			selectedUnitInfos.Clear();
			int selectedUnitCount = armyCursor.SelectedUnitCount;
			int sortedUnitCount = sortedUnitInfos.Length;
			for (int j = 0; j < sortedUnitCount; j++)
			{
				ref UnitInfo sortedUnitInfo = ref sortedUnitInfos.Data[j];
				for (int k = 0; k < selectedUnitCount; k++)
				{
					if (sortedUnitInfo.SimulationEntityGUID == armyCursor.SelectedUnits[k])
					{
						selectedUnitInfos.Add(ref sortedUnitInfo);
					}
				}
			}
		}

		/// <summary>
		/// Both handlers only mark the window dirty, so the actual work waits for the next Refresh.
		/// </summary>
		private void ArmyCursorSnapshot_PresentationDataChanged()
		{
			Dirtyfy();
		}

		private void GodMode_Toggled(bool toggled)
		{
			Dirtyfy();
		}
	}
}
