// Stand-in for the game's interop type OrderBattleAbandonSiege.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleAbandonSiege : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;

		public int EmpireIndex;
	}
}
