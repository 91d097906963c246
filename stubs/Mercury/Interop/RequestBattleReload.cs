// Stand-in for the game's interop type RequestBattleReload.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestBattleReload : Request
	{
		public RequestBattleReload()
		{
		}

		public RequestBattleReload(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid)
		{
		}

		public bool IsFinished;
	}
}
