// Stand-in for the game's interop type GiveCampCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class GiveCampCursorSnapshot : Snapshot<GiveCampCursorSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Simulation.SimulationEntityGUID ArmyGUID;

			public int EmpireAskingIndex;

			public object IndexOfInfo(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0)
		{
			return default(object);
		}

			public object IndexOfSortedInfo(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0)
		{
			return default(object);
		}

			public object LocalEmpireGiveCampInfo;

			public object LocalEmpireSortedGiveCampInfo;
		}

		public void Start(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0)
		{
			this.Start();
		}
	}
}
