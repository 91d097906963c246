// Stand-in for the game's interop type EmpireFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public static class EmpireFlags
	{
		public const Cyrotor.Mercury.Interop.EmpireMiscFlags IsAncestralHills = Cyrotor.Mercury.Interop.EmpireMiscFlags.IsAncestralHills;
		public const Cyrotor.Mercury.Interop.EmpireMiscFlags IsOptionResourcePopulationEnabled = Cyrotor.Mercury.Interop.EmpireMiscFlags.IsOptionResourcePopulationEnabled;
	}
}
