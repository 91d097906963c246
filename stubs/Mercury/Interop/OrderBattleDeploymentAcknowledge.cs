// Stand-in for the game's interop type OrderBattleDeploymentAcknowledge.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleDeploymentAcknowledge : Order
	{
		public OrderBattleDeploymentAcknowledge()
		{
		}

		public OrderBattleDeploymentAcknowledge(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid, int empireIndex)
		{
			this.EmpireIndex = empireIndex;
		}

		public int EmpireIndex;
	}
}
