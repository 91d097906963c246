// Stand-in for the game's interop type RansackInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct RansackInfo
	{
		public int ArmyEmpireIndex;

		public Cyrotor.FixedPoint CurrentDurationRemaining;

		public Cyrotor.StaticString DistrictDefinitionName;

		public Cyrotor.FixedPoint ExtraHealthRatio;

		public Cyrotor.FixedPoint FameRewardReceived;

		public Cyrotor.FixedPoint FoodRewardReceived;

		public Cyrotor.FixedPoint HealthRatio;

		public Cyrotor.FixedPoint InfluenceRewardReceived;

		public bool IsAdministrativeCenter;

		public Cyrotor.FixedPoint MoneyRewardReceived;

		public int PoolAllocationIndex;

		public bool RansackFinished;

		public Cyrotor.FixedPoint ScienceRewardReceived;

		public int TargetEmpireIndex;

		public System.Enum TargetType;

		public int TileIndex;

		public int TradeRoutesAffectedCount;
	}
}
