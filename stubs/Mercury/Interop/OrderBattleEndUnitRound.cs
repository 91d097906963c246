// Stand-in for the game's interop type OrderBattleEndUnitRound.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleEndUnitRound : Order
	{
		public OrderBattleEndUnitRound()
		{
		}

		public OrderBattleEndUnitRound(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid, Cyrotor.Mercury.Simulation.SimulationEntityGUID battleUnitGuid, bool arg2)
		{
		}
	}
}
