// Stand-in for the game's interop type OrderMoveWorkplacePopulation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderMoveWorkplacePopulation : Order
	{
		public Cyrotor.Mercury.Data.Simulation.WorkplaceTypes DestinationWorkplaceType;

		public Cyrotor.Mercury.Data.Simulation.WorkplaceTypes OriginWorkplaceType;

		public uint PopulationDiff;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;
	}
}
