// Stand-in for the game's interop type OrderBattleChangeReserveUnitOrder.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleChangeReserveUnitOrder : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleUnitGUID;

		public int IndexToMoveFrom;

		public int IndexToMoveTo;
	}
}
