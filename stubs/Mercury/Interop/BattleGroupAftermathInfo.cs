// Stand-in for the game's interop type BattleGroupAftermathInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BattleGroupAftermathInfo
	{
		public Cyrotor.Mercury.Interop.BattleContenderAftermathInfo[] BattleContenderAftermathInfos;

		public Cyrotor.Mercury.Interop.BattleResult BattleResult;

		public Cyrotor.FixedPoint CombatStrengthAfterBattle;

		public Cyrotor.FixedPoint CombatStrengthBeforeBattle;

		public Cyrotor.FixedPoint HealthRatioAfterBattle;

		public Cyrotor.FixedPoint HealthRatioBeforeBattle;

		public int IndexOfContender(int empireIndex)
		{
			int count = this.BattleContenderAftermathInfos?.Length ?? 0;
			for (int index = 0; index < count; index++)
			{
				if (this.BattleContenderAftermathInfos[index].EmpireIndex == empireIndex)
				{
					return index;
				}
			}

			return -1;
		}

		public bool IsLocalEmpireContainedInThisGroup()
		{
			return this.IndexOfContender(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex) >= 0;
		}

		public int LeaderEmpireIndex;

		public float NumberOfDeadPopulation;

		public float NumberOfDeadUnits;

		public int NumberOfDestroyedExtensions;

		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
