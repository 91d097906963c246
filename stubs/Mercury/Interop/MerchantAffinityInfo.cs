// Stand-in for the game's interop type MerchantAffinityInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct MerchantAffinityInfo
	{
		public object InvestmentActionInfo;

		public object InvestmentCost;

		public bool IsCurrentlyActive;

		public object NumberOfTurnInCooldown;

		public int SumOfForwardedLuxuryResources;

		public int SumOfForwardedStrategicResources;

	}
}
