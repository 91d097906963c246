// Stand-in for the game's interop type OrderBattleMove.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleMove : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;
	}
}
