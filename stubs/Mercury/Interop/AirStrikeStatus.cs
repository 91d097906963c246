// Stand-in for the game's interop type AirStrikeStatus.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum AirStrikeStatus
	{
		Finished = 0,
	}
}
