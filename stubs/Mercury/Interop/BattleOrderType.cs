// Stand-in for the game's interop type BattleOrderType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum BattleOrderType
	{
		None = 0,
		Attack = 1,
		Move = 2,
		MoveAndAttack = 3,
		Movement = 4,
	}
}
