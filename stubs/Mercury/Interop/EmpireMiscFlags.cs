// Stand-in for the game's interop type EmpireMiscFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum EmpireMiscFlags
	{
		BuiltByEmpire = 1 << 0,
		CivicsUnlocked = 1 << 4,
		CultureUnlocked = 1 << 3,
		Defeated = 1 << 1,
		ReligionUnlocked = 1 << 5,
		TechnologyUnlocked = 1 << 2,
	}
}
