// Stand-in for the game's interop type CivilizationEvolutionsScreenSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class CivilizationEvolutionsScreenSnapshot : Snapshot<CivilizationEvolutionsScreenSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.NextFactionInfo> NextFactionInfos;

			public bool TryFindLockingTechnology(Cyrotor.Mercury.Data.Simulation.ExtensionDistrictDefinition arg0, ref Cyrotor.StaticString arg1)
		{
			return default(bool);
		}

			public bool TryFindLockingTechnology(Cyrotor.Mercury.Data.Simulation.UnitDefinition arg0, ref Cyrotor.StaticString arg1)
			{
				return false;
			}

			public bool TryFindLockingTechnology(Cyrotor.Mercury.Data.Simulation.ConstructibleDefinition arg0, out Cyrotor.StaticString arg1)
			{
				arg1 = Cyrotor.StaticString.Empty;
				return false;
			}
		}

		public void Start(object arg0)
		{
			this.Start();
		}

		public void Stop(object arg0)
		{
			this.Stop();
		}


		[Flags]
		public enum ActivationFlags
		{
			None = 0,
			EmpireScreen = 1 << 0,
			Requested = 1 << 1,
		}
	}
}
