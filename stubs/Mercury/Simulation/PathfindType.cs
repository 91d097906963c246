// Stand-in for the game's simulation type PathfindType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public enum PathfindType
	{
		AllPlayerController = 0,
		BattleMap = 1,
		FormationMove = 2,
		GameMap = 3,
		Standard = 4,
	}
}
