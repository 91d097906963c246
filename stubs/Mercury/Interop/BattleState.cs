// Stand-in for the game's interop type BattleState.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum BattleState
	{
		None = 0,
		Setup = 1,
		BattleDeployment = 2,
		Confirmation = 3,
		BattleContenderRound = 4,
		Resolve = 5,
		WaitingExecutionOfAllActions = 6,
		Outcome = 7,
		BattleConclusion = 8,
		Finished = 9,
		BattleCalculation = Resolve,
	}
}
