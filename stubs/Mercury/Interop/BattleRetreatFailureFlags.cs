// Stand-in for the game's interop type BattleRetreatFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum BattleRetreatFailureFlags
	{
		None = 0,
	}
}
