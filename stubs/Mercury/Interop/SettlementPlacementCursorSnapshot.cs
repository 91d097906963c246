// Stand-in for the game's interop type SettlementPlacementCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class SettlementPlacementCursorSnapshot : ConstructiblePlacementCursorSnapshot<CampPlacementEvaluation>
	{
		public static SettlementPlacementCursorSnapshot Snapshot => Snapshots.SettlementPlacementCursorSnapshot;

		public void Start(int arg0, Cyrotor.Mercury.WorldPosition arg1, Cyrotor.Mercury.Simulation.SimulationEntityGUID arg2, Cyrotor.Mercury.Interop.ArmyActionType arg3)
		{
			this.Start();
		}
	}
}
