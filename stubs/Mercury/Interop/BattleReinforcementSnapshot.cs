// Stand-in for the game's interop type BattleReinforcementSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class BattleReinforcementSnapshot : Snapshot<BattleReinforcementSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
		}

		public void Start(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0)
		{
			this.Start();
		}
	}
}
