// Stand-in for the game's simulation type ArtificialWonderFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	[Flags]
	public enum ArtificialWonderFailureFlags
	{
		None = 0,
		Discontinued = 1 << 0,
		Failed_AlreadyBuildingAnother = 1 << 1,
		Failed_AlreadyBuildingSimilar = 1 << 2,
		Failed_AlreadyClaimed = 1 << 3,
		Failed_NotEnoughInfluenceStorage = 1 << 4,
		HasFlag = 1 << 5,
		NotEnoughCulture = 1 << 6,
	}
}
