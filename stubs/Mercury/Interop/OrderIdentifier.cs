// Stand-in for the game's interop type OrderIdentifier.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum OrderIdentifier
	{
		BattleAttack = 0,
		BattleMove = 1,
		BattleMoveAndAttack = 2,
	}
}
