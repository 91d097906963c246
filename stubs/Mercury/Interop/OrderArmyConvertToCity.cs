// Stand-in for the game's interop type OrderArmyConvertToCity.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderArmyConvertToCity : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ArmyGUID;
	}
}
