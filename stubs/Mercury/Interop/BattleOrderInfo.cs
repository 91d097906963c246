// Stand-in for the game's interop type BattleOrderInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BattleOrderInfo
	{
		public object BattleGUID;

		public object BattleOrderStatus;

		public object BattleOrderType;

		public object InitiatorGUID;

		public int PoolAllocationIndex;

		public int[] TargetTileIndexes;

	}
}
