// Stand-in for the game's interop type OrderToggleUnitsPatrol.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderToggleUnitsPatrol : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SquadronGUID;

		public bool ToggleState;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID[] UnitGUIDs;
	}
}
