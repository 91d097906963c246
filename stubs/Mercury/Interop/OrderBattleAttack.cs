// Stand-in for the game's interop type OrderBattleAttack.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleAttack : Order
	{
		public OrderBattleAttack()
		{
		}

		public OrderBattleAttack(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGUID, Cyrotor.Mercury.Simulation.SimulationEntityGUID battleUnitGuid, int targetTileIndex)
		{
			this.BattleGUID = battleGUID;
		}

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;
	}
}
