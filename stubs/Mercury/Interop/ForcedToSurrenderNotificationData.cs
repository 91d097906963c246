// Stand-in for the game's interop type ForcedToSurrenderNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ForcedToSurrenderNotificationData
	{
		public Cyrotor.Mercury.Interop.SurrenderDemandInfo[] IncludedDemands;

		public Cyrotor.FixedPoint MoneyGainPerRetribution;

		public bool MoneyRetributionIncluded;

		public int NumberOfMoneyRetribution;

		public int OtherEmpireIndex;

		public bool SubmissionIncluded;

		public Cyrotor.Mercury.Interop.SurrenderTerritoryInfo[] SurrenderTerritories;
	}
}
