// Stand-in for the game's interop type ResourceDepositInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ResourceDepositInfo
	{
		public int PoolAllocationIndex;

		public Cyrotor.Mercury.Data.Simulation.ResourceType Resource;

		public int TileIndex;
	}
}
