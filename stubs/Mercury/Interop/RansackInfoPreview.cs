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

		public object FameRewards;

		public object FoodRewards;

		public object InfluenceRewards;

		public int InitialDuration;

		public object MoneyRewards;

		public object PopulationReward;

		public object ScienceRewards;

		public int TargetEmpireIndex;

		public int TileIndex;
	}
}
