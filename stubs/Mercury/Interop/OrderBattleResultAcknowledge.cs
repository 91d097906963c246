// Stand-in for the game's interop type OrderBattleResultAcknowledge.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleResultAcknowledge : Order
	{
		public OrderBattleResultAcknowledge()
		{
		}

		public OrderBattleResultAcknowledge(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid, int empireIndex)
		{
			this.EmpireIndex = empireIndex;
		}

		public int EmpireIndex;
	}
}
