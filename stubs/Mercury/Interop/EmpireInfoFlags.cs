// Stand-in for the game's interop type EmpireInfoFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public static class EmpireInfoFlags
	{
		public const Cyrotor.Mercury.Interop.EmpireMiscFlags Atheist = Cyrotor.Mercury.Interop.EmpireMiscFlags.Atheist;
		public const Cyrotor.Mercury.Interop.EmpireMiscFlags IsCalendarUnlocked = Cyrotor.Mercury.Interop.EmpireMiscFlags.IsCalendarUnlocked;
		public const Cyrotor.Mercury.Interop.EmpireMiscFlags ReligionUnlocked = Cyrotor.Mercury.Interop.EmpireMiscFlags.ReligionUnlocked;
		public const Cyrotor.Mercury.Interop.EmpireMiscFlags Secularism = Cyrotor.Mercury.Interop.EmpireMiscFlags.Secularist;
	}
}
