// Stand-in for the game's interop type BombardmentAftermathEmpireInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BombardmentAftermathEmpireInfo
	{
		public int CollectionCount;

		public Cyrotor.Mercury.Interop.BombardmentAftermathUnitCollectionInfo[] Collections;

		public int DistrictCount;

		public Cyrotor.Mercury.Interop.BombardmentAftermathDistrictInfo[] Districts;

		public Cyrotor.Mercury.Simulation.ArmyFlags GetFirstCollectionArmyFlags()
		{
			return this.CollectionCount > 0 ? this.Collections[0].ArmyFlags : Cyrotor.Mercury.Simulation.ArmyFlags.None;
		}

		public Cyrotor.FixedPoint TargetCombatStrengthAfter;

		public Cyrotor.FixedPoint TargetCombatStrengthBefore;

		public int TargetEmpireIndex;

		public Cyrotor.FixedPoint TargetHealthAfter;

		public Cyrotor.FixedPoint TargetHealthBefore;

		public Cyrotor.Mercury.Interop.BombardmentAftermathTradeRoadInfo[] TargetLostTradeRoadInfos;

		public int TargetLostTradeRoadsCount;
	}
}
