// Stand-in for the game's interop type OrderBattleMove.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleMove : Order
	{
		public OrderBattleMove()
		{
		}

		public OrderBattleMove(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGUID, Cyrotor.Mercury.Simulation.SimulationEntityGUID battleUnitGuid, Cyrotor.Mercury.Simulation.AStarResults pathToTarget)
		{
			this.BattleGUID = battleGUID;
		}

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;
	}
}
