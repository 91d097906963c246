// Stand-in for the game's interop type OrderBattleMoveSwap.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleMoveSwap : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;
	}
}
