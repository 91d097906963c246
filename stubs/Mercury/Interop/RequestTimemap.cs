// Stand-in for the game's interop type RequestTimemap.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestTimemap : Request
	{
		public int EmpireIndex;

		public object ExplorationInfo;

		public int[] ExplorationOffsets;

		public int FromTurn;

		public object TimelapseForLogEventOfType_DiplomaticStateChanged;

		public object TimelapseForLogEventOfType_DistrictInfo;

		public object TimelapseForLogEventOfType_EraStarEarned;

		public object TimelapseForLogEventOfType_FactionChanged;

		public object TimelapseForLogEventOfType_SettlementIsCapitalChanged;

		public object TimelapseForLogEventOfType_SettlementNameChanged;

		public object TimelapseForLogEventOfType_SettlementStatusChanged;

		public object TimelapseForLogEventOfType_TerritoryOwnerChanged;

		public int ToTurnInclusive;

	}
}
