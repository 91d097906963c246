// Stand-in for the game's interop type DamageActionType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum DamageActionType
	{
		Air = 0,
		AirStrike = 1,
		Artillery = 2,
		Bombard = 3,
		BombardConvert = 4,
		Missile = 5,
		MissileStrike = 6,
		NuclearStrike = 7,
		Ransack = 8,
		UnitIntercepted = 9,
	}
}
