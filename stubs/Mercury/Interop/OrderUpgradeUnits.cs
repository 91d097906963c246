// Stand-in for the game's interop type OrderUpgradeUnits.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderUpgradeUnits : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID EntityGUID;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID[] UnitGUIDs;

		public Cyrotor.StaticString[] UpgradeNames;
	}
}
