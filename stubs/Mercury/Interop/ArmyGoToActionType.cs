// Stand-in for the game's interop type ArmyGoToActionType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum ArmyGoToActionType
	{
		Attack = 0,
		AttackOrder = 1,
		PrepareBattle = 2,
	}
}
