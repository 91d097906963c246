// Stand-in for the game's interop type OrderBattleEndDeployment.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleEndDeployment : Order
	{
		public OrderBattleEndDeployment()
		{
		}

		public OrderBattleEndDeployment(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGUID, int empireIndex)
		{
		}
	}
}
