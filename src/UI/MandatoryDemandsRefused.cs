/*
 * Records, for each major empire, whether its crisis with the local empire has status
 * LostCasusBelli and was last refused by someone other than the local empire. On activation the
 * diplomatic cursor moves to the next such empire in round-robin order. RefreshData rebuilds these
 * flags on every diplomatic-snapshot change.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.UI
{
	public class MandatoryDemandsRefused : Mandatory
	{
		private bool[] demandsRefusedPerEmpireIndex;
		private int lastFocusedEmpireIndex;

		public override int Priority => 25;

		/// <summary>
		/// Indexes straight into the array, so otherEmpireIndex must be below the major-empire
		/// count from the last RefreshData.
		/// </summary>
		public bool AnyRefusedDemandsBy(int otherEmpireIndex)
		{
			return demandsRefusedPerEmpireIndex[otherEmpireIndex];
		}

		public override void Activate()
		{
			int majorEmpireCount = demandsRefusedPerEmpireIndex?.Length ?? 0;

			for (int i = 0; i < majorEmpireCount; i++)
			{
				// Starts one past the last focus and wraps. With 4 empires and last focus 1 it
				// checks 2, 3, 0, 1; with last focus -1 it checks 0 first.
				int empireIndex = (i + lastFocusedEmpireIndex + 1) % majorEmpireCount;

				if (demandsRefusedPerEmpireIndex[empireIndex])
				{
					Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(empireIndex);
					this.lastFocusedEmpireIndex = empireIndex;
					return;
				}
			}

			// Reached only when no flag is set, so the flags are rebuilt instead of moving the
			// cursor.
			Refresh();
		}

		protected override void RegisterSnapshot()
		{
			Snapshots.DiplomaticSnapshot.PresentationDataChanged += Refresh;
		}

		protected override void UnregisterSnapshot()
		{
			Snapshots.DiplomaticSnapshot.PresentationDataChanged -= Refresh;
		}

		protected override bool RefreshData()
		{
			int majorEmpireCount = Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
			// Resize keeps old entries when the count is unchanged, so Clear wipes them. The local
			// empire's slot stays false.
			System.Array.Resize(ref demandsRefusedPerEmpireIndex, majorEmpireCount);
			System.Array.Clear(demandsRefusedPerEmpireIndex, 0, majorEmpireCount);

			bool anyDemandRefused = false;
			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

			for (int i = 0; i < majorEmpireCount; i++)
			{
				if (localEmpireIndex != i)
				{
					ref readonly CrisisInfo crisis = ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[i].CrisisInfo;

					demandsRefusedPerEmpireIndex[i] = crisis.CrisisStatus == CrisisInfo.Status.LostCasusBelli && crisis.LastEmpireToRefuse != localEmpireIndex;
					anyDemandRefused |= demandsRefusedPerEmpireIndex[i];
				}
			}

			if (!anyDemandRefused)
			{
				// Reset so that the next cycle starts at empire 0.
				lastFocusedEmpireIndex = -1;
			}

			return anyDemandRefused;
		}
	}
}
