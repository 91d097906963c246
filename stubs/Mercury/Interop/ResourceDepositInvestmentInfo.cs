// Stand-in for the game's interop type ResourceDepositInvestmentInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ResourceDepositInvestmentInfo
	{
		public Cyrotor.Mercury.Interop.AffinityActionFailureFlags AffinityFailureFlags;

		public Cyrotor.FixedPoint CulturCost;

		public Cyrotor.Mercury.Simulation.FailureFlags FailureFlags;

		public Cyrotor.Mercury.Interop.ResourceDepositInvestmentOutcomeType InvestmentType;

		public Cyrotor.FixedPoint MoneyGainByMerchant;

		public int OtherEmpireIndex;

		public Cyrotor.FixedPoint PatronageGain;

		public int ResourceType;

		public int TileIndex;
	}
}
