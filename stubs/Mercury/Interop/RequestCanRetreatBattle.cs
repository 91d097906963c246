// Stand-in for the game's interop type RequestCanRetreatBattle.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestCanRetreatBattle : Request
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;

		public int EmpireIndex;

		public Cyrotor.Mercury.Interop.BattleRetreatFailureFlags FailureFlags;
	}
}
