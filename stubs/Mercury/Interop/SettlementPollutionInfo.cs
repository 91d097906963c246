// Stand-in for the game's interop type SettlementPollutionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct SettlementPollutionInfo
	{
		public Cyrotor.StaticString PollutionCategoryName;

		public int PollutionNet;

		public Cyrotor.Mercury.Interop.TerritoryPollutionInfo[] TerritoryPollutionInfos;
	}
}
