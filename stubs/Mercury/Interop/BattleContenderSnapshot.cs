// Stand-in for the game's interop type BattleContenderSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class BattleContenderSnapshot : Snapshot<BattleContenderSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public void TryGetContenderDeployedUnitCountThisRound(int arg0, ref int arg1, ref int arg2)
		{
		}
		}

		public void Start(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0)
		{
			this.Start();
		}
	}
}
