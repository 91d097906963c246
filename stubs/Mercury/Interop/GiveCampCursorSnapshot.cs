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

			public int IndexOfInfo(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0)
		{
			return -1;
		}

			public int IndexOfSortedInfo(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0)
		{
			return -1;
		}

			public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.AvailableGiveCampInfo> LocalEmpireGiveCampInfo;

			public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.AvailableGiveCampInfo> LocalEmpireSortedGiveCampInfo;
		}

		public void Start(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0)
		{
			this.Start();
		}
	}
}
