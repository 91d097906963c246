// Stand-in for the game's interop type TerritoryTradeNodeInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TerritoryTradeNodeInfo
	{
		public int AirportTileIndex;

		public int CenterTileIndex;

		public Cyrotor.Mercury.Interop.TradeRoadNodeInfoFlags Flags;

		public int NodeIndex;

		public int NumberOfTradeRoads;

		public int TerritoryIndex;

		public int[] TradeRoadIndexes;

		public Cyrotor.Mercury.Interop.TradeRoadPathTypes TradeRoadNodeType;
	}
}
