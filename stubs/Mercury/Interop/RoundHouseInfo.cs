// Stand-in for the game's interop type RoundHouseInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct RoundHouseInfo
	{
		public int BuyerEraIndex;

		public Cyrotor.StaticString BuyerVisualAffinity;

		public ulong GUID;

		public bool IsAllocated;

		public int PoolAllocationIndex;

		public float RansackHealthRatio;

		public int TileIndex;
	}
}
