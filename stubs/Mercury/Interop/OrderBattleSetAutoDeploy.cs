// Stand-in for the game's interop type OrderBattleSetAutoDeploy.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleSetAutoDeploy : Order
	{
		public OrderBattleSetAutoDeploy()
		{
		}

		public OrderBattleSetAutoDeploy(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid, int empireIndex, bool state)
		{
		}
	}
}
