/*
 * Keeps a settlement locked for territory attachment: Activate records the settlement, selects it
 * in the affinity panel and starts its cursor snapshot, and Deactivate clears all of that.
 */
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.Presentation
{
	public class TerritoryAttachmentCursor : Cursor
	{
		public SimulationEntityGUID SettlementGUID;

		public override void Activate(SimulationEntityGUID settlementGUID)
		{
			SettlementGUID = settlementGUID;
			Snapshots.AffinityPanelSnapshot.SelectSettlement(settlementGUID);
			Snapshots.SettlementCursorSnapshot.Start(settlementGUID);
			Presentation.PresentationFrontiersController.OnSettlementLockedByCursor(settlementGUID);
			base.Activate(settlementGUID);
		}

		public override void Deactivate()
		{
			base.Deactivate();
			SettlementGUID = SimulationEntityGUID.Zero;
			Presentation.PresentationFrontiersController.OnSettlementUnlockedByCursor();
			Snapshots.AffinityPanelSnapshot.SelectSettlement(SimulationEntityGUID.Zero);
			Snapshots.SettlementCursorSnapshot.Stop();
		}

		public override void Back()
		{
			// Uses the GUID stored by Activate; once Deactivate has run it is Zero.
			Presentation.PresentationCursorController.ChangeToSettlementCursor(SettlementGUID);
		}

		protected override void ActivateTutorialDomain()
		{
			// Unlike Activate, the tutorial domain is set without a settlement GUID.
			Presentation.PresentationTutorialController.SetCursorDomain(TutorialDomain.CityView, SimulationEntityGUID.Zero);
		}
	}
}
