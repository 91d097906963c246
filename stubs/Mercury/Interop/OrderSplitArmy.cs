// Stand-in for the game's interop type OrderSplitArmy.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderSplitArmy : Order
	{
		public OrderSplitArmy()
		{
		}

		public OrderSplitArmy(Cyrotor.Mercury.Simulation.SimulationEntityGUID armySimulationEntityGUID, Cyrotor.Mercury.WorldPosition arg1, Cyrotor.Mercury.Simulation.SimulationEntityGUID[] array2)
		{
			this.ArmySimulationEntityGUID = armySimulationEntityGUID;
		}

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ArmySimulationEntityGUID;
	}
}
