// Stand-in for the game's interop type SimulationActorBattle.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum SimulationActorBattle
	{
		BattleConclusion = 0,
		BattleState = 1,
	}
}
