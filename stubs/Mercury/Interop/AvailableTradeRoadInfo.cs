// Stand-in for the game's interop type AvailableTradeRoadInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct AvailableTradeRoadInfo
	{
		public Cyrotor.Mercury.Interop.AvailableTradeRoadPathInfo[] AvailableTradeRoadPathInfoPerPathType;

		public int BuyerIndex;

		public short DepositIndex;

		public int DepositOwnerIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ExtractorGuid;

		public Cyrotor.Mercury.Interop.TradeFailureFlags FailureFlags;

		public bool IsForward;

		public Cyrotor.FixedPoint LicenseCost;

		public Cyrotor.Mercury.Data.Simulation.ResourceType Resource;

		public int SellerIndex;

		public int TileIndex;
	}
}
