// Stand-in for the game's interop type RansackInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct RansackInfo
	{
		public int ArmyEmpireIndex;

		public int CurrentDurationRemaining;

		public Cyrotor.StaticString DistrictDefinitionName;

		public Cyrotor.FixedPoint ExtraHealthRatio;

		public Cyrotor.Mercury.Interop.RansackRewardEstimation FameRewardEstimated;

		public Cyrotor.FixedPoint FameRewardReceived;

		public Cyrotor.Mercury.Interop.RansackRewardEstimation FoodRewardEstimated;

		public Cyrotor.FixedPoint FoodRewardReceived;

		public Cyrotor.FixedPoint HealthRatio;

		public Cyrotor.Mercury.Interop.RansackRewardEstimation InfluenceRewardEstimated;

		public Cyrotor.FixedPoint InfluenceRewardReceived;

		public bool IsAdministrativeCenter;

		public Cyrotor.Mercury.Interop.RansackRewardEstimation MoneyRewardEstimated;

		public Cyrotor.FixedPoint MoneyRewardReceived;

		public int PoolAllocationIndex;

		public Cyrotor.Mercury.Interop.RansackPopulationRewardEstimation PopulationRewardEstimated;

		public Cyrotor.Mercury.Interop.RansackPopulationReward PopulationRewardRecieved;

		public bool RansackFinished;

		public Cyrotor.Mercury.Interop.RansackRewardEstimation ScienceRewardEstimated;

		public Cyrotor.FixedPoint ScienceRewardReceived;

		public int TargetEmpireIndex;

		public System.Enum TargetType;

		public int TileIndex;

		public Cyrotor.Mercury.Interop.RansackAffectedTradeRoute[] TradeRoutesAffected;

		public int TradeRoutesAffectedCount;
	}
}
