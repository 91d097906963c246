// Stand-in for the game's interop type MajorEmpireMiscFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum MajorEmpireMiscFlags
	{
		Atheist = 1 << 14,
		Secularist = 1 << 15,
	}
}
