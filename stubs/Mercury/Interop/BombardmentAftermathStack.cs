// Stand-in for the game's interop type BombardmentAftermathStack.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BombardmentAftermathStack
	{
		public int AftermathAllocationIndexCount;

		public int[] AftermathAllocationIndexes;

		public bool IsFromTheSameStriker()
		{
			return default(bool);
		}

		public int PoolAllocationIndex;

		public int TileIndex;
	}
}
