// Stand-in for the game's interop type OrderArmySettle.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderArmySettle : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ArmyGUID;
	}
}
