// Stand-in for the game's interop type BattleResult.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum BattleResult
	{
		None = 0,
		Defeat = 1,
		Success = 2,
		Victory = 3,
	}
}
