// Stand-in for the game's interop type BattleAttackFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum BattleAttackFailureFlags
	{
		None = 0,
		AttackerNotLocked = 1 << 0,
		BattleActionInProgress = 1 << 1,
		BattleNotRunning = 1 << 2,
		DefenderNotLocked = 1 << 3,
		HasEnoughReach = 1 << 4,
		IsZocAttack = 1 << 5,
		NoFailureFlags = 1 << 6,
		NotAdjacent = 1 << 7,
	}
}
