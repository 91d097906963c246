// Stand-in for the game's interop type OrderBattleMoveSwap.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleMoveSwap : Order
	{
		public OrderBattleMoveSwap()
		{
		}

		public OrderBattleMoveSwap(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGUID, Cyrotor.Mercury.Simulation.SimulationEntityGUID battleUnitGuid, Cyrotor.Mercury.Simulation.SimulationEntityGUID simulationEntityGuid, Cyrotor.Mercury.Simulation.AStarResults pathToTarget, Cyrotor.Mercury.Simulation.AStarResults targetSwapPath)
		{
			this.BattleGUID = battleGUID;
		}

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;
	}
}
