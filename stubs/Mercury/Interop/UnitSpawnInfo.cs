// Stand-in for the game's interop type UnitSpawnInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct UnitSpawnInfo
	{
		public Cyrotor.Mercury.Simulation.ConstructionFailureFlags FailureFlag;

		public bool IsSelected;

		public Cyrotor.Mercury.Data.Simulation.UnitSpawnType SpawnType;

		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
