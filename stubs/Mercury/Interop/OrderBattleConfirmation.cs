// Stand-in for the game's interop type OrderBattleConfirmation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleConfirmation : Order
	{
		public OrderBattleConfirmation()
		{
		}

		public OrderBattleConfirmation(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid, int attackerEmpireIndex)
		{
		}
	}
}
