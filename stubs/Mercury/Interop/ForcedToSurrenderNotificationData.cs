// Stand-in for the game's interop type ForcedToSurrenderNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ForcedToSurrenderNotificationData
	{
		public Cyrotor.Mercury.Interop.SurrenderDemandInfo[] IncludedDemands;

		public object MoneyGainPerRetribution;

		public bool MoneyRetributionIncluded;

		public object NumberOfMoneyRetribution;

		public int OtherEmpireIndex;

		public bool SubmissionIncluded;

		public Cyrotor.Mercury.Interop.SurrenderTerritoryInfo[] SurrenderTerritories;
	}
}
