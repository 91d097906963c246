// Stand-in for the game's interop type OrderBattleUnitActionAcknowledge.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleUnitActionAcknowledge : Order
	{
		public OrderBattleUnitActionAcknowledge()
		{
		}

		public OrderBattleUnitActionAcknowledge(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid, int empireIndex)
		{
			this.EmpireIndex = empireIndex;
		}

		public int EmpireIndex;
	}
}
