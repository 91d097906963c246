// Stand-in for the game's interop type DestinationAirportSelectionCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class DestinationAirportSelectionCursorSnapshot : Snapshot<DestinationAirportSelectionCursorSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public int AirportCount;

			public Cyrotor.Mercury.Interop.AirportInfo[] AirportInfos;
		}

		public void Start(int arg0, Cyrotor.Mercury.Simulation.SimulationEntityGUID arg1, Cyrotor.Mercury.WorldPosition arg2)
		{
			this.Start();
		}
	}
}
