// Stand-in for the game's interop type OrderBattleUnstackAcknowledge.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleUnstackAcknowledge : Order
	{
		public OrderBattleUnstackAcknowledge()
		{
		}

		public OrderBattleUnstackAcknowledge(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid, int empireIndex)
		{
			this.EmpireIndex = empireIndex;
		}

		public int EmpireIndex;
	}
}
