// Stand-in for the game's interop type BattleReinforcementFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum BattleReinforcementFailureFlags
	{
		None = 0,
		ArmyIsForeign = 1 << 0,
		BattleActionNotUnlocked = 1 << 1,
		NoNearbyTerminus = 1 << 2,
		SimulationLag = 1 << 3,
		Undefined = 1 << 4,
	}
}
