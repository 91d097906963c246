// Stand-in for the game's interop type BattleOrderInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BattleOrderInfo
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;

		public Cyrotor.Mercury.Interop.BattleOrderStatus BattleOrderStatus;

		public Cyrotor.Mercury.Interop.BattleOrderType BattleOrderType;

		public Cyrotor.Mercury.Interop.BattleOrderInfo[] Data;

		public int InitiatorGUID;

		public int Length;

		public int PoolAllocationIndex;

		public int[] TargetTileIndexes;
	}
}
