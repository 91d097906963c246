// Stand-in for the game's interop type EmpireWideConstructionPlacementCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EmpireWideConstructionPlacementCursorSnapshot : ConstructiblePlacementCursorSnapshot<DistrictPlacementEvaluation>
	{
		public static EmpireWideConstructionPlacementCursorSnapshot Snapshot => Snapshots.EmpireWideConstructionPlacementCursorSnapshot;

		public void Start(int arg0, Cyrotor.Mercury.Simulation.SimulationEntityGUID arg1, Cyrotor.StaticString arg2, Cyrotor.Mercury.WorldPosition arg3)
		{
			this.Start();
		}
	}
}
