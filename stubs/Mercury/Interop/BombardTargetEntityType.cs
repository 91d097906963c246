// Stand-in for the game's interop type BombardTargetEntityType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum BombardTargetEntityType
	{
		// The bombard preview lists the kinds from 1 to Settlement; the others have no list.
		Undefined = 0,
		Fortification = 1,
		Military = 2,
		MilitaryBattle = 3,
		District = 4,
		Settlement = 5,
		Pylon = 6,
		Roundhouse = 7,
		Army = 8,
		Squadron = 9,
		Unit = 10,
		Tile = 11,
		Mouvable = 12,
		NavalSupport = 13,
		None = 14,
		Unset = 15,
	}
}
