// Stand-in for the game's interop type OrderBattleMoveAndAttack.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleMoveAndAttack : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;
	}
}
