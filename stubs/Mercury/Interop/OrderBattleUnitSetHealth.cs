// Stand-in for the game's interop type OrderBattleUnitSetHealth.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleUnitSetHealth : Order
	{
		public OrderBattleUnitSetHealth()
		{
		}

		public OrderBattleUnitSetHealth(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid, Cyrotor.Mercury.Simulation.SimulationEntityGUID simulationEntityGuid, float arg2)
		{
		}
	}
}
