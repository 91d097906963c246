// Stand-in for the game's interop type OrderBattleRetreat.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleRetreat : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;

		public int EmpireIndex;
	}
}
