// Stand-in for the game's interop type EmpireFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum EmpireFlags
	{
		IsAncestralHills = 1 << 8,
		IsOptionResourcePopulationEnabled = 1 << 9,
	}
}
