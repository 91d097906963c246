// Stand-in for the game's interop type EmpireMiscFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum EmpireMiscFlags
	{
		BuiltByEmpire = 1 << 0,
		CivicsUnlocked = 1 << 1,
		CultureUnlocked = 1 << 2,
		Defeated = 1 << 3,
		ReligionUnlocked = 1 << 4,
		TechnologyUnlocked = 1 << 5,
	}
}
