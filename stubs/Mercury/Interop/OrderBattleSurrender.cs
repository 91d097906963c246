// Stand-in for the game's interop type OrderBattleSurrender.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleSurrender : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;

		public int EmpireIndex;
	}
}
