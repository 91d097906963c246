// Stand-in for the game's interop type EmpireInfoFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum EmpireInfoFlags
	{
		Atheist = 1 << 0,
		IsCalendarUnlocked = 1 << 1,
		ReligionUnlocked = 1 << 2,
		Secularism = 1 << 3,
	}
}
