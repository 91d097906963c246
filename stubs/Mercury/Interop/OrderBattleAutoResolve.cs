// Stand-in for the game's interop type OrderBattleAutoResolve.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleAutoResolve : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;
	}
}
