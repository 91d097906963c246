// Stand-in for the game's interop type OrderForceCaptureCity.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderForceCaptureCity : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID CityGuid;

		public int NewOwnerIndex;
	}
}
