// Stand-in for the game's interop type OrderToggleArmyStealTerritoryAction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderToggleArmyStealTerritoryAction : Order
	{
		public OrderToggleArmyStealTerritoryAction()
		{
		}

		public OrderToggleArmyStealTerritoryAction(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGUID)
		{
		}
	}
}
