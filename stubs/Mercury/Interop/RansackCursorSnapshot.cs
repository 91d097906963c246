// Stand-in for the game's interop type RansackCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RansackCursorSnapshot : Snapshot<RansackCursorSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.RansackInfoPreview> RansackInfo;
		}

		public void Start(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0, int arg1)
		{
			this.Start();
		}
	}
}
