// Stand-in for the game's interop type OrderBattleEndUnstack.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleEndUnstack : Order
	{
		public OrderBattleEndUnstack()
		{
		}

		public OrderBattleEndUnstack(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid, int empireIndex)
		{
		}
	}
}
