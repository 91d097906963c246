// Stand-in for the game's interop type RequestTimemap.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestTimemap : Request
	{
		public RequestTimemap()
		{
		}

		public RequestTimemap(int empireIndex, int fromTurn, int toTurnInclusive)
		{
			this.EmpireIndex = empireIndex;
			this.FromTurn = fromTurn;
			this.ToTurnInclusive = toTurnInclusive;
		}

		public int EmpireIndex;

		public Cyrotor.Mercury.Interop.RequestTimemap.ExplorationData[] ExplorationInfo;

		public int[] ExplorationOffsets;

		public int FromTurn;

		public Cyrotor.Mercury.Interop.Timelapse<Cyrotor.Mercury.Interop.LogEvent_DiplomaticStateChanged> TimelapseForLogEventOfType_DiplomaticStateChanged;

		public Cyrotor.Mercury.Interop.Timelapse<Cyrotor.Mercury.Interop.LogEvent_DistrictInfo> TimelapseForLogEventOfType_DistrictInfo;

		public Cyrotor.Mercury.Interop.Timelapse<Cyrotor.Mercury.Interop.LogEvent_EraStarEarned> TimelapseForLogEventOfType_EraStarEarned;

		public Cyrotor.Mercury.Interop.Timelapse<Cyrotor.Mercury.Interop.LogEvent_EraChanged> TimelapseForLogEventOfType_FactionChanged;

		public Cyrotor.Mercury.Interop.Timelapse<Cyrotor.Mercury.Interop.LogEvent_SettlementIsCapitalChanged> TimelapseForLogEventOfType_SettlementIsCapitalChanged;

		public Cyrotor.Mercury.Interop.Timelapse<Cyrotor.Mercury.Interop.LogEvent_SettlementNameChanged> TimelapseForLogEventOfType_SettlementNameChanged;

		public Cyrotor.Mercury.Interop.Timelapse<Cyrotor.Mercury.Interop.LogEvent_SettlementStatusChanged> TimelapseForLogEventOfType_SettlementStatusChanged;

		public Cyrotor.Mercury.Interop.Timelapse<Cyrotor.Mercury.Interop.LogEvent_TerritoryOwnerChanged> TimelapseForLogEventOfType_TerritoryOwnerChanged;

		public int ToTurnInclusive;
	}
}
