// Stand-in for the game's interop type OrderBattleContinueSiege.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleContinueSiege : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;

		public int EmpireIndex;

		public bool ContinueSiege;

		public OrderBattleContinueSiege()
		{
		}

		public OrderBattleContinueSiege(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid, int empireIndex, bool continueSiege)
		{
			this.BattleGUID = battleGuid;
			this.EmpireIndex = empireIndex;
			this.ContinueSiege = continueSiege;
		}
	}
}
