// Stand-in for the game's interop type ArtilleryStrikeState.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum ArtilleryStrikeState
	{
		ArtilleryStrikeEnd = 0,
	}
}
