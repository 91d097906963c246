// Stand-in for the game's interop type BattleUnitActionFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum BattleUnitActionFlags
	{
		None = 0,
		Attack = 1 << 0,
		AttackUnit = 1 << 1,
		MoveToCombat = 1 << 2,
		Movement = 1 << 3,
		RangedAttack = 1 << 4,
		Teleport = 1 << 5,
	}
}
