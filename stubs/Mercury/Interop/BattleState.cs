// Stand-in for the game's interop type BattleState.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum BattleState
	{
		None = 0,
		BattleContenderRound = 1,
		BattleDeployment = 2,
		Confirmation = 3,
		Finished = 4,
		Outcome = 5,
		Resolve = 6,
		Setup = 7,
		WaitingExecutionOfAllActions = 8,
		BattleConclusion = 9,
	}
}
