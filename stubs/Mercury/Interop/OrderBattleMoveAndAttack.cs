// Stand-in for the game's interop type OrderBattleMoveAndAttack.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleMoveAndAttack : Order
	{
		public OrderBattleMoveAndAttack()
		{
		}

		public OrderBattleMoveAndAttack(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGUID, Cyrotor.Mercury.Simulation.SimulationEntityGUID battleUnitGuid, int targetTileIndex, Cyrotor.Mercury.Simulation.AStarResults pathToTarget)
		{
			this.BattleGUID = battleGUID;
		}

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;
	}
}
