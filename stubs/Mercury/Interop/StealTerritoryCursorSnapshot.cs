// Stand-in for the game's interop type StealTerritoryCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class StealTerritoryCursorSnapshot : Snapshot<StealTerritoryCursorSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.StealTerritoryInfoPreview[] StealTerritoryInfo;
		}

		public static StealTerritoryCursorSnapshot Snapshot => Snapshots.StealTerritoryCursorSnapshot;

		public void Start(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0, int arg1)
		{
			this.Start();
		}
	}
}
