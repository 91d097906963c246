// Stand-in for the game's interop type TradeAvailableSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class TradeAvailableSnapshot : Snapshot<TradeAvailableSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.TradeSnapshot.AvailableForwardTradeRoadCollection[] AvailableForwardTradeRoadsPerEmpire;

			public Cyrotor.Mercury.Interop.AvailableTradeRoadInfo[] CurrentEmpireAvailableForwardTradeRoads;

			public Cyrotor.Mercury.Interop.AvailableTradeRoadInfo[] CurrentEmpireAvailableTradeRoad;

			public int GetAvailableTradeIndexAt(int arg0)
		{
			return default(int);
		}

			public int LastAvailableTradeRoadFrame;

			public int LastDistrictInfoFrame;

			public int LastResourceDepositFrame;

			public int LastRoundHouseAllocatorFrame;

			public int LastTradeRoadAllocatorFrame;
		}

		public Cyrotor.Mercury.Interop.TradeRoadPathComputeOptions ComputeOptions;

		public void StartComputeOption(Cyrotor.Mercury.Interop.TradeRoadPathComputeOptions option)
		{
			this.ComputeOptions |= option;
		}

		public void StopComputeOption(Cyrotor.Mercury.Interop.TradeRoadPathComputeOptions option)
		{
			this.ComputeOptions &= ~option;
		}
	}
}
