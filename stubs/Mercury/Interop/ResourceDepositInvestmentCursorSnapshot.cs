// Stand-in for the game's interop type ResourceDepositInvestmentCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ResourceDepositInvestmentCursorSnapshot : Snapshot<ResourceDepositInvestmentCursorSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.ResourceDepositInvestmentInfo[] DepositsInfos;
		}

		public static ResourceDepositInvestmentCursorSnapshot Snapshot => Snapshots.ResourceDepositInvestmentCursorSnapshot;
	}
}
