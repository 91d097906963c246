// Stand-in for the game's interop type BombardTargetEntityType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum BombardTargetEntityType
	{
		None = 0,
		Army = 1,
		District = 2,
		Fortification = 3,
		Military = 4,
		MilitaryBattle = 5,
		Mouvable = 6,
		NavalSupport = 7,
		Pylon = 8,
		Roundhouse = 9,
		Settlement = 10,
		Squadron = 11,
		Tile = 12,
		Undefined = 13,
		Unit = 14,
		Unset = 15,
	}
}
