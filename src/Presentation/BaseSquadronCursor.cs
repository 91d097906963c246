/*
 * Base for cursors bound to one squadron. It keeps the squadron GUID, the squadron's presentation
 * object with its selection highlight, and a unit selection stored as a fixed array plus a count.
 * Each change to the selection restarts the squadron cursor snapshot with the current units. When
 * snapshot data changes, the cursor backs out if the squadron is gone, drops units no longer
 * listed, and allows orders only for the local empire. Activate and ChangeEntity both go through
 * ActivateCursor, and Deactivate and ChangeEntity both go through DeactivateCursor; subclasses
 * override these two methods for their own state.
 */
using System;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public abstract class BaseSquadronCursor : Cursor
	{
		/// <summary>
		/// Only the first SelectedUnitCount entries of SelectedUnits form the selection, and every
		/// reader here stops at this count.
		/// </summary>
		public int SelectedUnitCount;

		public SimulationEntityGUID[] SelectedUnits;

		/// <summary>
		/// True only after the snapshot reports that the squadron belongs to the local empire. It
		/// is reset to false on activation, entity change and deactivation.
		/// </summary>
		public bool CanSendOrder;

		protected SimulationEntityGUID targetedEntityGuid;

		private SimulationEntityGUID selectedSquadronGuid;

		private PresentationSquadron selectedPresentationSquadron;

		public event Action<SimulationEntityGUID> SelectedEntityChanged;

		public SimulationEntityGUID EntityGUID
		{
			get
			{
				return selectedSquadronGuid;
			}
		}

		protected PresentationSquadron SelectedPresentationSquadron
		{
			get
			{
				return selectedPresentationSquadron;
			}
		}

		/// <summary>
		/// Number of units in the current snapshot, or 0 when it has no unit info yet.
		/// </summary>
		protected int UnitCount
		{
			get
			{
				if (Snapshots.SquadronCursorSnapshot.PresentationData.UnitInfo == null)
				{
					return 0;
				}
				return Snapshots.SquadronCursorSnapshot.PresentationData.UnitInfo.Length;
			}
		}

		public BaseSquadronCursor()
		{
			// Capacity of 16 units; the select methods write into this array and never resize it.
			SelectedUnits = new SimulationEntityGUID[16];
		}

		/// <summary>
		/// Copies the selection into the caller's buffer, growing the buffer only when it is too
		/// small, so extra trailing slots are left untouched. Example: with 3 units selected and an
		/// 8-slot buffer, slots 0 to 2 are overwritten and slots 3 to 7 keep their old values.
		/// </summary>
		public void FillSelectedUnits(ref SimulationEntityGUID[] refSelectedUnits, out int outSelectedUnitCount)
		{
			outSelectedUnitCount = SelectedUnitCount;
			if (refSelectedUnits.Length < SelectedUnitCount)
			{
				Array.Resize(ref refSelectedUnits, SelectedUnitCount);
			}
			Array.Copy(SelectedUnits, refSelectedUnits, SelectedUnitCount);
		}

		public bool IsSelected(SimulationEntityGUID unitGuid)
		{
			for (int i = 0; i < SelectedUnitCount; i++)
			{
				if (SelectedUnits[i] == unitGuid)
				{
					return true;
				}
			}
			return false;
		}

		public void SelectAll(SquadronCursorSnapshot.ActivationFlags activationFlags)
		{
			// Replaces the selection with all of the snapshot's units, in snapshot order.
			SelectedUnitCount = UnitCount;
			for (int i = 0; i < SelectedUnitCount; i++)
			{
				SelectedUnits[i] = Snapshots.SquadronCursorSnapshot.PresentationData.UnitInfo[i].SimulationEntityGUID;
			}
			Snapshots.SquadronCursorSnapshot.Start(EntityGUID, SelectedUnits, SelectedUnitCount, activationFlags);
		}

		public void SelectUnit(SimulationEntityGUID unitGuid, SquadronCursorSnapshot.ActivationFlags activationFlags)
		{
			// Selecting a unit that is already selected is a no-op and does not restart the
			// snapshot.
			for (int i = 0; i < SelectedUnitCount; i++)
			{
				if (SelectedUnits[i] == unitGuid)
				{
					return;
				}
			}
			SelectedUnits[SelectedUnitCount] = unitGuid;
			SelectedUnitCount++;
			Snapshots.SquadronCursorSnapshot.Start(EntityGUID, SelectedUnits, SelectedUnitCount, activationFlags);
		}

		public void SelectUnits(SimulationEntityGUID[] unitGUIDs, int unitCount, SquadronCursorSnapshot.ActivationFlags activationFlags)
		{
			// Old entries are zeroed first, so a shorter new list leaves no stale GUIDs past the
			// new count.
			for (int i = 0; i < SelectedUnitCount; i++)
			{
				SelectedUnits[i] = SimulationEntityGUID.Zero;
			}
			SelectedUnitCount = 0;
			for (int j = 0; j < unitCount; j++)
			{
				SelectedUnits[SelectedUnitCount] = unitGUIDs[j];
				SelectedUnitCount++;
			}
			Snapshots.SquadronCursorSnapshot.Start(EntityGUID, SelectedUnits, SelectedUnitCount, activationFlags);
		}

		public void UnselectAll(SquadronCursorSnapshot.ActivationFlags activationFlags, bool goBackToBaseCursor = true)
		{
			// The snapshot is restarted, with no unit list, only when something was actually
			// selected.
			if (SelectedUnitCount > 0)
			{
				for (int i = 0; i < SelectedUnitCount; i++)
				{
					SelectedUnits[i] = SimulationEntityGUID.Zero;
				}
				SelectedUnitCount = 0;
				Snapshots.SquadronCursorSnapshot.Start(EntityGUID, null, 0, activationFlags);
			}
			if (goBackToBaseCursor)
			{
				GoBackToBaseCursorIfNoSelectedUnits();
			}
		}

		public void UnselectUnit(SimulationEntityGUID unitGuid, SquadronCursorSnapshot.ActivationFlags activationFlags, bool goBackToBaseCursor = true)
		{
			for (int i = 0; i < SelectedUnitCount; i++)
			{
				if (SelectedUnits[i] == unitGuid)
				{
					// Swap-remove: the last selected unit moves into the freed slot, so selection
					// order is not kept. Example: removing A from [A, B, C] gives [C, B] with a
					// count of 2.
					int lastIndex = SelectedUnitCount - 1;
					SelectedUnits[i] = SelectedUnits[lastIndex];
					SelectedUnits[lastIndex] = SimulationEntityGUID.Zero;
					SelectedUnitCount--;
					Snapshots.SquadronCursorSnapshot.Start(EntityGUID, SelectedUnits, SelectedUnitCount, activationFlags);
					break;
				}
			}
			if (goBackToBaseCursor)
			{
				GoBackToBaseCursorIfNoSelectedUnits();
			}
		}

		private void GoBackToBaseCursorIfNoSelectedUnits()
		{
			Cursor currentCursor = Presentation.PresentationCursorController.CurrentCursor;
			// Backs out only from cursors other than the plain SquadronCursor, and only when the
			// selection is empty.
			if (!(currentCursor is SquadronCursor) && SelectedUnitCount <= 0)
			{
				currentCursor.Back();
			}
		}

		public sealed override void Activate(SimulationEntityGUID simulationEntityGuid)
		{
			ActivateCursor(simulationEntityGuid);
			base.Activate(simulationEntityGuid);
			// Paired with the unsubscribe in Deactivate; the handler can call Back or
			// UnselectUnit.
			Snapshots.SquadronCursorSnapshot.PresentationDataChanged += SquadronCursorSnapshot_PresentationDataChanged;
			Snapshots.SquadronCursorSnapshot.Start(simulationEntityGuid, SelectedUnits, SelectedUnitCount, SquadronCursorSnapshot.ActivationFlags.Default);
			CanSendOrder = false;
		}

		public virtual void ChangeEntity(SimulationEntityGUID squadronGuid)
		{
			// Choosing the same squadron again does nothing. A different squadron clears the
			// selection through DeactivateCursor, rebinds the cursor, and then notifies
			// SelectedEntityChanged listeners.
			if (squadronGuid != selectedSquadronGuid)
			{
				DeactivateCursor();
				ActivateCursor(squadronGuid);
				ActivateTutorialDomain();
				if (this.SelectedEntityChanged != null)
				{
					this.SelectedEntityChanged(squadronGuid);
				}
			}
		}

		public sealed override void Deactivate()
		{
			DeactivateCursor();
			Snapshots.SquadronCursorSnapshot.PresentationDataChanged -= SquadronCursorSnapshot_PresentationDataChanged;
			Snapshots.SquadronCursorSnapshot.Stop();
			base.Deactivate();
		}

		public override void OnDraw()
		{
			base.OnDraw();
			GUILayout.Label("CanSendOrder: " + CanSendOrder, new GUILayoutOption[0]);
			GUILayout.Label("SelectedSquadronGUID: " + selectedSquadronGuid, new GUILayoutOption[0]);
			if (selectedPresentationSquadron != null)
			{
				SquadronInfo squadronInfoPresentation = SelectedPresentationSquadron.SquadronInfo;
				GUILayout.Label("TileIndex: " + SelectedPresentationSquadron.WorldPosition.ToTileIndex() + " (current) # " + squadronInfoPresentation.TileIndex + " (info)", new GUILayoutOption[0]);
			}
		}

		public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
		{
			base.OnPositionChanged(newPosition, oldPosition);
		}

		public override void Update()
		{
			base.Update();
			// The presentation squadron can be missing or have no unit at activation, so each
			// frame retries until one with a unit is found.
			if (selectedPresentationSquadron == null)
			{
				SelectPresentationSquadronIFP();
			}
		}

		protected override void ActivateTutorialDomain()
		{
			Presentation.PresentationTutorialController.SetCursorDomain(TutorialDomain.Squadron, selectedSquadronGuid);
		}

		protected virtual void SquadronCursorSnapshot_PresentationDataChanged()
		{
			// An invalid GUID in the snapshot means the squadron is gone, so the cursor backs out.
			if (!Snapshots.SquadronCursorSnapshot.PresentationData.EntityGUID.IsValid)
			{
				Back();
				return;
			}
			SimulationEntityGUID entityGUID = Snapshots.SquadronCursorSnapshot.PresentationData.EntityGUID;
			// Data that belongs to a squadron other than the selected one is ignored.
			if (!(selectedSquadronGuid != entityGUID))
			{
				int selectedUnitCount = SelectedUnitCount;
				for (int i = 0; i < selectedUnitCount; i++)
				{
					SimulationEntityGUID simulationEntityGUID = SelectedUnits[i];
					if (Snapshots.SquadronCursorSnapshot.PresentationData.IndexOfUnitInfo(simulationEntityGUID) < 0)
					{
						UnselectUnit(simulationEntityGUID, SquadronCursorSnapshot.ActivationFlags.Default);
					}
				}
				// Orders are allowed only when the squadron's empire index matches the local
				// empire's.
				CanSendOrder = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == Snapshots.SquadronCursorSnapshot.PresentationData.EmpireIndex;
			}
		}

		protected virtual void ActivateCursor(SimulationEntityGUID squadronGuid)
		{
			selectedSquadronGuid = squadronGuid;
			SelectPresentationSquadronIFP();
			Snapshots.SquadronCursorSnapshot.Start(squadronGuid, SelectedUnits, SelectedUnitCount, SquadronCursorSnapshot.ActivationFlags.Default);
			CanSendOrder = false;
		}

		protected virtual void DeactivateCursor()
		{
			// Passing false keeps Back from being triggered while the selection is cleared during
			// deactivation.
			UnselectAll(SquadronCursorSnapshot.ActivationFlags.Default, false);
			UnselectPresentationSquadronIFP();
			selectedSquadronGuid = SimulationEntityGUID.Zero;
			CanSendOrder = false;
		}

		private void SelectPresentationSquadronIFP()
		{
			PresentationSquadron squadron = Presentation.PresentationEntityFactoryController.GetSquadron(selectedSquadronGuid);
			// A squadron without a presentation unit is not stored, so
			// selectedPresentationSquadron stays null and Update retries.
			if (squadron != null && squadron.PresentationUnit != null)
			{
				selectedPresentationSquadron = squadron;
				SelectedPresentationSquadron.PresentationEntityFeedback.SetSelected(true, PresentationEntityFeedback.ActivationFlags.Presentation);
			}
		}

		private void UnselectPresentationSquadronIFP()
		{
			if (SelectedPresentationSquadron != null)
			{
				SelectedPresentationSquadron.PresentationEntityFeedback.SetSelected(false, PresentationEntityFeedback.ActivationFlags.Presentation);
			}
			selectedPresentationSquadron = null;
		}
	}
}
