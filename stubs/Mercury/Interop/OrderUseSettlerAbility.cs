// Stand-in for the game's interop type OrderUseSettlerAbility.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderUseSettlerAbility : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ArmyGUID;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID UnitGUID;
	}
}
