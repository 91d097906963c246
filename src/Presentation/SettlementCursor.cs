/*
 * Shows and tracks one selected settlement. Activation stores its GUID, starts the settlement
 * cursor snapshot, selects the settlement in the affinity panel, starts its FIMS, locks frontiers
 * on it and marks it selected in the entity factory; deactivation reverses these. ChangeCity
 * retargets the snapshots and controllers to another settlement without a full reactivation and
 * raises SettlementChanged. When snapshot data arrives, an invalid settlement GUID sends the
 * cursor back. A settlement owned by a minor faction starts the minor patronage snapshot until
 * that snapshot has refreshed.
 */
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using System;

namespace Cyrotor.Mercury.Presentation
{
	public class SettlementCursor : Cursor
	{
		/// <summary>
		/// Public field: Activate and ChangeCity write it, and the tutorial domain reads it.
		/// </summary>
		public SimulationEntityGUID SettlementGUID;

		public event EventHandler SettlementChanged;

		public override void Activate(SimulationEntityGUID settlementGUID)
		{
			SettlementGUID = settlementGUID;
			Snapshots.SettlementCursorSnapshot.Start(settlementGUID);
			Snapshots.AffinityPanelSnapshot.SelectSettlement(settlementGUID);
			// Subscribed after Start; Deactivate removes the handler before it stops the snapshot,
			// so updates stop reaching this cursor once it is inactive.
			Snapshots.SettlementCursorSnapshot.PresentationDataChanged += SettlementCursorSnapshot_PresentationDataChanged;
			Presentation.PresentationFimsController.StartSettlementFIMS(settlementGUID);
			Presentation.PresentationFrontiersController.OnSettlementLockedByCursor(settlementGUID);
			Presentation.PresentationEntityFactoryController.SetSelectedSettlement(settlementGUID);
			base.Activate(settlementGUID);
		}

		public override void Deactivate()
		{
			base.Deactivate();
			Presentation.PresentationEntityFactoryController.SetSelectedSettlement(SimulationEntityGUID.Zero);
			Presentation.PresentationFrontiersController.OnSettlementUnlockedByCursor();
			Presentation.PresentationFimsController.StopSettlemenFIMS();
			Snapshots.SettlementCursorSnapshot.PresentationDataChanged -= SettlementCursorSnapshot_PresentationDataChanged;
			Snapshots.SettlementCursorSnapshot.Stop();
			Snapshots.MinorPatronageSnapshot.Stop(MinorPatronageSnapshot.ActivationFlags.FamilyCollected);
			Snapshots.AffinityPanelSnapshot.SelectSettlement(SimulationEntityGUID.Zero);
		}

		public override void Back()
		{
			Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
		}

		public void ChangeCity(SimulationEntityGUID newSettlementGUID)
		{
			// The same GUID is a no-op: no event fires and the snapshots are not restarted.
			if (SettlementGUID == newSettlementGUID)
			{
				return;
			}
			// Stops patronage for the old settlement; the data-changed handler starts it again if
			// the new settlement is owned by a minor faction.
			Snapshots.MinorPatronageSnapshot.Stop();
			SettlementGUID = newSettlementGUID;
			Snapshots.SettlementCursorSnapshot.Start(newSettlementGUID);
			Snapshots.AffinityPanelSnapshot.SelectSettlement(newSettlementGUID);
			Presentation.PresentationFrontiersController.OnSettlementLockedByCursor(newSettlementGUID);
			Presentation.PresentationEntityFactoryController.SetSelectedSettlement(newSettlementGUID);
			if (this.SettlementChanged != null)
			{
				this.SettlementChanged(this, EventArgs.Empty);
			}
			// Registered again because the tutorial domain carries SettlementGUID.
			ActivateTutorialDomain();
		}

		public override void OnDraw()
		{
			base.OnDraw();
		}

        protected override void ActivateTutorialDomain()
        {
			Presentation.PresentationTutorialController.SetCursorDomain(TutorialDomain.SettlementCursor, SettlementGUID);
		}

		private void SettlementCursorSnapshot_PresentationDataChanged()
		{
			SettlementCursorSnapshot.Data settlementCursorData = Snapshots.SettlementCursorSnapshot.PresentationData;
			if (!settlementCursorData.SettlementGUID.IsValid)
			{
				Back();
				return;
			}
			else
			{
				// HasBeenRefreshedSinceStarted keeps the patronage snapshot from restarting on
				// every data change once it has delivered data.
				if (!settlementCursorData.IsOwnedByMinorFaction() || Snapshots.MinorPatronageSnapshot.HasBeenRefreshedSinceStarted)
				{
					return;
				}
				Snapshots.MinorPatronageSnapshot.Start(settlementCursorData.EmpireIndex, MinorPatronageSnapshot.ActivationFlags.FamilyCollected);
			}
		}
	}
}
