// Stand-in for the game's interop type OrderBattleUnitConfirmDeployment.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleUnitConfirmDeployment : Order
	{
		public OrderBattleUnitConfirmDeployment()
		{
		}

		public OrderBattleUnitConfirmDeployment(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGUID, Cyrotor.Mercury.Simulation.SimulationEntityGUID battleUnitGuid)
		{
		}
	}
}
