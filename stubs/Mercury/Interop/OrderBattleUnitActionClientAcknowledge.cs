// Stand-in for the game's interop type OrderBattleUnitActionClientAcknowledge.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleUnitActionClientAcknowledge : Order
	{
		public OrderBattleUnitActionClientAcknowledge()
		{
		}

		public OrderBattleUnitActionClientAcknowledge(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid, int empireIndex)
		{
			this.EmpireIndex = empireIndex;
		}

		public int BattleOrderIndex;

		public int EmpireIndex;

		public Cyrotor.Framework.Networking.NetworkIdentifier NetworkdId;
	}
}
