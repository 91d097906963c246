// Stand-in for the game's interop type AirStrikeState.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum AirStrikeState
	{
		AirStrikeReinjectedAtDestination = 0,
		_ReadyForReport = 1,
	}
}
