// Stand-in for the game's interop type ArmyCutForestCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ArmyCutForestCursorSnapshot : Snapshot<ArmyCutForestCursorSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.AvailableCutForestInfo> AvailableCutForestInfo;
		}

		public void Start(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0)
		{
			this.Start();
		}
	}
}
