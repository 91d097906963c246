// Stand-in for the game's interop type OrderHealUnits.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderHealUnits : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID EntityGUID;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID[] UnitGUIDs;
	}
}
