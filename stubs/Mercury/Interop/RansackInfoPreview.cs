// Stand-in for the game's interop type RansackInfoPreview.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct RansackInfoPreview
	{
		public int ArmyEmpireIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ArmyGUID;

		public Cyrotor.StaticString DistrictDefinitionName;

		public Cyrotor.Mercury.Interop.ArmyActionFailureFlags FailureFlags;

		public Cyrotor.Mercury.Interop.RansackRewardEstimation FameRewards;

		public Cyrotor.Mercury.Interop.RansackRewardEstimation FoodRewards;

		public Cyrotor.Mercury.Interop.RansackRewardEstimation InfluenceRewards;

		public int InitialDuration;

		public Cyrotor.Mercury.Interop.RansackRewardEstimation MoneyRewards;

		public Cyrotor.Mercury.Interop.RansackPopulationRewardEstimation PopulationReward;

		public Cyrotor.Mercury.Interop.RansackRewardEstimation ScienceRewards;

		public int TargetEmpireIndex;

		public int TileIndex;
	}
}
