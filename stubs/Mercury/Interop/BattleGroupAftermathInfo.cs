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

		public int IndexOfContender(object arg0)
		{
			return default(int);
		}

		public bool IsLocalEmpireContainedInThisGroup()
		{
			return default(bool);
		}

		public int LeaderEmpireIndex;

		public float NumberOfDeadPopulation;

		public float NumberOfDeadUnits;

		public int NumberOfDestroyedExtensions;

		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
