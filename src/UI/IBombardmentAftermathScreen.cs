/*
 * Contract for browsing bombardment aftermaths: an index within a count of aftermaths, and ref
 * access to the current aftermath and to its striker and target empire data. Selection steps by
 * signed deltas or goes straight to an empire index.
 */
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.UI
{
	public interface IBombardmentAftermathScreen
	{
		int SelectedAftermathIndex { get; }

		int NumberOfAftermaths { get; }

		ref BombardmentAftermathInfo CurrentBombardmentAftermathInfo { get; }

		ref BombardmentAftermathEmpireInfo StrikerBombardmentAftermathEmpireInfo { get; }

		ref BombardmentAftermathEmpireInfo TargetBombardmentAftermathEmpireInfo { get; }

		void SelectAftermath(int delta);

		void SelectTarget(int delta);

		void SelectSpecificTarget(int empireIndex);

		int GetNextTargetAftermathIndex(int delta);
	}
}
