// Stand-in for the game's interop type OrderCreateAirStrike.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderCreateAirStrike : Order
	{
		public OrderCreateAirStrike()
		{
		}

		public OrderCreateAirStrike(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGUID, int arg1, Cyrotor.Mercury.Simulation.SimulationEntityGUID[] squadronInvolved)
		{
		}
	}
}
