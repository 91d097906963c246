// Stand-in for the game's interop type EmpireInfoFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum EmpireInfoFlags
	{
		Atheist = 1 << 14,
		IsCalendarUnlocked = 1 << 6,
		ReligionUnlocked = 1 << 5,
		Secularism = 1 << 15,
	}
}
