// Stand-in for the game's interop type TutorialSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class TutorialSnapshot : Snapshot<TutorialSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.FixedPoint BattleFought;

			public bool HasFoundedOneCity;

			public Cyrotor.FixedPoint NumberOfCancelableScientistAffinity;

			public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.PathCuriosityInfo> PathCuriosities;

			public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUIDForWarmongerAbility;
		}
	}
}
