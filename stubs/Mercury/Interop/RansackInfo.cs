// Stand-in for the game's interop type RansackInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct RansackInfo
	{
		public int ArmyEmpireIndex;

		public Cyrotor.Mercury.FixedPoint CurrentDurationRemaining;

		public Cyrotor.StaticString DistrictDefinitionName;

		public Cyrotor.Mercury.FixedPoint ExtraHealthRatio;

		public object FameRewardEstimated;

		public Cyrotor.Mercury.FixedPoint FameRewardReceived;

		public object FoodRewardEstimated;

		public Cyrotor.Mercury.FixedPoint FoodRewardReceived;

		public Cyrotor.Mercury.FixedPoint HealthRatio;

		public object InfluenceRewardEstimated;

		public Cyrotor.Mercury.FixedPoint InfluenceRewardReceived;

		public bool IsAdministrativeCenter;

		public object MoneyRewardEstimated;

		public Cyrotor.Mercury.FixedPoint MoneyRewardReceived;

		public int PoolAllocationIndex;

		public object PopulationRewardEstimated;

		public object PopulationRewardRecieved;

		public bool RansackFinished;

		public object ScienceRewardEstimated;

		public Cyrotor.Mercury.FixedPoint ScienceRewardReceived;

		public int TargetEmpireIndex;

		public System.Enum TargetType;

		public int TileIndex;

		public object TradeRoutesAffected;

		public int TradeRoutesAffectedCount;

	}
}
