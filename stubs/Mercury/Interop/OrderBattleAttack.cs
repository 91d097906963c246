// Stand-in for the game's interop type OrderBattleAttack.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleAttack : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;
	}
}
