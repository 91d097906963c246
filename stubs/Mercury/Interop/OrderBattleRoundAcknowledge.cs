// Stand-in for the game's interop type OrderBattleRoundAcknowledge.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleRoundAcknowledge : Order
	{
		public OrderBattleRoundAcknowledge()
		{
		}

		public OrderBattleRoundAcknowledge(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid, int empireIndex)
		{
			this.EmpireIndex = empireIndex;
		}

		public int EmpireIndex;
	}
}
