// Stand-in for the game's interop type MerchantAffinityInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct MerchantAffinityInfo
	{
		public Cyrotor.Mercury.Interop.AffinityActionInfo InvestmentActionInfo;

		public Cyrotor.FixedPoint InvestmentCost;

		public bool IsCurrentlyActive;

		public Cyrotor.FixedPoint NumberOfTurnInCooldown;

		public int SumOfForwardedLuxuryResources;

		public int SumOfForwardedStrategicResources;
	}
}
