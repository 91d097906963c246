// Stand-in for the game's interop type BattleReportGroupInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BattleReportGroupInfo
	{
		public Cyrotor.Mercury.Simulation.ArmyFlags ArmyFlags;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ArmyGuid;

		public int LeaderEmpireIndex;

		public Cyrotor.Mercury.Data.Simulation.BattleGroupModifiers Modifiers;

		public Cyrotor.Mercury.Interop.BattleGroupRoleType Role;
	}
}
