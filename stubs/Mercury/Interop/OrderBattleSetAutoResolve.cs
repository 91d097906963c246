// Stand-in for the game's interop type OrderBattleSetAutoResolve.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleSetAutoResolve : Order
	{
		public OrderBattleSetAutoResolve()
		{
		}

		public OrderBattleSetAutoResolve(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid, int attackerEmpireIndex)
		{
		}
	}
}
