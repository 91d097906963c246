// Stand-in for the game's interop type OrderMergeCityIntoCity.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderMergeCityIntoCity : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID CityGUID;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID CityToMergeGUID;
	}
}
