// Stand-in for the game's interop type MinorFactionFloatingWindowSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class MinorFactionFloatingWindowSnapshot : Snapshot<MinorFactionFloatingWindowSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.AnimalGroupInfo[] AnimalGroupInfo;

			public int GlobalEra;

			public int MaxNumberOfPeacefulAnimalFaction;

			public int MaxNumberOfPeacefulHumanFaction;

			public int MaxNumberOfViolentAnimalFaction;

			public int MaxNumberOfViolentHumanFaction;

			public int NumberOfCrisisFaction;

			public int NumberOfPeacefulAnimalFaction;

			public int NumberOfPeacefulHumanFaction;

			public int NumberOfViolentAnimalFaction;

			public int NumberOfViolentHumanFaction;

			public int TotalMaxNumberOfMinorFaction;

			public int TotalNumberOfMinorFaction;
		}
	}
}
