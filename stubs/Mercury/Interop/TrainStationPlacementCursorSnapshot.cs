// Stand-in for the game's interop type TrainStationPlacementCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class TrainStationPlacementCursorSnapshot : Snapshot<TrainStationPlacementCursorSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;
		}

		public void Start(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0, Cyrotor.Mercury.WorldPosition arg1)
		{
			this.Start();
		}

		public void UpdateStationPosition(Cyrotor.Mercury.WorldPosition arg0)
		{
		}
	}
}
