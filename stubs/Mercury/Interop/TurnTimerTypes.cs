// Stand-in for the game's interop type TurnTimerTypes.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum TurnTimerTypes
	{
		None = 0,
		LastPlayer = 1,
		Turn = 2,
	}
}
