// Stand-in for the game's interop type OrderAddNextNomadicUnit.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderAddNextNomadicUnit : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ArmyGUID;
	}
}
