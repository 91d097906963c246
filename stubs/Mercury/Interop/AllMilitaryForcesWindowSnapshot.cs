// Stand-in for the game's interop type AllMilitaryForcesWindowSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class AllMilitaryForcesWindowSnapshot : Snapshot<AllMilitaryForcesWindowSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.ArmyInfoWithUnits> LandArmiesInfo;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.ArmyInfoWithUnits> MaritimeArmiesInfo;

			public int NumberOfLandArmies;

			public int NumberOfMaritimeArmies;

			public int NumberOfSquadrons;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.SquadronInfoWithUnits> SquadronsInfo;
		}
	}
}
