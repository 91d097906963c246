// Stand-in for the game's interop type EmpireInfoMiscFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum EmpireInfoMiscFlags
	{
		ShowCityCapManagementBannerControls = 1 << 7,
	}
}
