// Stand-in for the game's interop type SimulationActorBattle.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public static class SimulationActorBattle
	{
		public static class BattleState
		{
			public const Cyrotor.Mercury.Interop.BattleState BattleConclusion = Cyrotor.Mercury.Interop.BattleState.BattleConclusion;
		}
	}
}
