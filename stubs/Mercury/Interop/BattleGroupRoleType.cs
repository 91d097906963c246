// Stand-in for the game's interop type BattleGroupRoleType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum BattleGroupRoleType
	{
		None = 0,
		Attacker = 1,
		Defender = 2,
		Invalid = 3,
		Left = Attacker,
		OutOfBattle = 5,
		Undefined = None,
		Underdog = Defender,
	}
}
