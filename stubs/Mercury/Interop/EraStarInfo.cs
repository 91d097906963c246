// Stand-in for the game's interop type EraStarInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EraStarInfo
	{
		public Cyrotor.FixedPoint CurrentRewardWithFameBonus;

		public Cyrotor.StaticString EraStarDefinitionName;

		public Cyrotor.Mercury.Data.Simulation.GameplayOrientation GameplayOrientation;

		public int Level;

		public int PoolAllocationIndex;

		public Cyrotor.FixedPoint Score;

		public Cyrotor.FixedPoint[] Thresholds;

		public int[] UnlockTurn;

		public Cyrotor.FixedPoint[] UnlockedRewards;
	}
}
