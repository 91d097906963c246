// Stand-in for the game's interop type OrderRenameSimulationEntity.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderRenameSimulationEntity : Order, IInfoWithSimulationEntityGUID
	{
		public string Name;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID { get; set; }
	}
}
