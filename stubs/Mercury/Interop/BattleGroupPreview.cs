// Stand-in for the game's interop type BattleGroupPreview.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BattleGroupPreview
	{
		public Cyrotor.Mercury.Interop.BattleGroupRoleType BattleGroupRole;

		public Cyrotor.Hexagon.Direction BattlePreviewUnitDirections;

		public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.BattlePreviewUnitInfo> BattlePreviewUnitInfos;

		public Cyrotor.FixedPoint CombatStrength;

		public Cyrotor.Mercury.Interop.CustomTileIndexArea DeploymentArea;

		public int EmpireIndex;

		public int MainArmyInfoIndex;

		public System.Collections.Generic.List<int> ReinforcementArmyInfoIndexes;
	}
}
