// Stand-in for the game's interop type OrderBattleEndRound.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleEndRound : Order
	{
		public OrderBattleEndRound()
		{
		}

		public OrderBattleEndRound(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGUID, int correctEmpireIndex)
		{
		}
	}
}
