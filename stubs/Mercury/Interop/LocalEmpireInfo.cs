// Stand-in for the game's interop type LocalEmpireInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct LocalEmpireInfo
	{
		public int EmpireIndex;

		public int GetAllocatedSpawnPointInfoIndex(int arg0)
		{
			return default(int);
		}

		public int GetArmyIndex(object arg0)
		{
			return default(int);
		}

		public int GetSquadronIndex(object arg0)
		{
			return default(int);
		}

		public Cyrotor.Mercury.FixedPoint SortedArmyGUIDsLength;

		public Cyrotor.Mercury.FixedPoint SortedSquadronGUIDsLength;

		public object SpawnPointInfo;

		public object TileInfo;

	}
}
