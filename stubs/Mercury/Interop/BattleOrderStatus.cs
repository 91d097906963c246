// Stand-in for the game's interop type BattleOrderStatus.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum BattleOrderStatus
	{
		None = 0,
		Canceled = 1,
		Completed = 2,
		DelayBeforeAction = 3,
		Executed = 4,
		Executing = 5,
		NotResolved = 6,
		PreBattle = 7,
		Refused = 8,
		Resolved = 9,
		Setup = 10,
		WaitingForBattleEnd = 11,
	}
}
