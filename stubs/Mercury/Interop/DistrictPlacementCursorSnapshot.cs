// Stand-in for the game's interop type DistrictPlacementCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class DistrictPlacementCursorSnapshot : ConstructiblePlacementCursorSnapshot<DistrictPlacementEvaluation>
	{
		public static DistrictPlacementCursorSnapshot Snapshot => Snapshots.DistrictPlacementCursorSnapshot;

		public void Start(int arg0, Cyrotor.Mercury.Simulation.SimulationEntityGUID arg1, Cyrotor.StaticString arg2, Cyrotor.Mercury.WorldPosition arg3)
		{
			this.Start();
		}
	}
}
