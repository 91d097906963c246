// Stand-in for the game's interop type NextFactionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct NextFactionInfo
	{
		public Cyrotor.StaticString FactionDefinitionName;

		public int LockingEmpireIndex;

		public int PoolAllocationIndex;

		public Cyrotor.Mercury.Interop.FactionStatus Status;
	}
}
