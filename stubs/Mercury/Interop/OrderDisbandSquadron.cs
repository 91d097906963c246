// Stand-in for the game's interop type OrderDisbandSquadron.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderDisbandSquadron : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SquadronGuid;
	}
}
