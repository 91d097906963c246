// Stand-in for the game's interop type RansackInfoPreview.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct RansackInfoPreview
	{
		public int ArmyEmpireIndex;

		public object ArmyGUID;

		public object DistrictDefinitionName;

		public Cyrotor.Mercury.Interop.ArmyActionFailureFlags FailureFlags;

		public object FameRewards;

		public object FoodRewards;

		public object InfluenceRewards;

		public object InitialDuration;

		public object MoneyRewards;

		public object PopulationReward;

		public object ScienceRewards;

		public int TargetEmpireIndex;

		public int TileIndex;

	}
}
