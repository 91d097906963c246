// Stand-in for the game's interop type EmpireInfoMiscFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public static class EmpireInfoMiscFlags
	{
		public const Cyrotor.Mercury.Interop.EmpireMiscFlags ShowCityCapManagementBannerControls = Cyrotor.Mercury.Interop.EmpireMiscFlags.ShowCityCapManagementBannerControls;
	}
}
