// Stand-in for the game's interop type NextFactionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct NextFactionInfo
	{
		public object FactionDefinitionName;

		public object LockingEmpireIndex;

		public int PoolAllocationIndex;

		public object Status;

	}
}
