// Stand-in for the game's interop type MajorEmpireMiscFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public static class MajorEmpireMiscFlags
	{
		public const Cyrotor.Mercury.Interop.EmpireMiscFlags Atheist = Cyrotor.Mercury.Interop.EmpireMiscFlags.Atheist;
		public const Cyrotor.Mercury.Interop.EmpireMiscFlags Secularist = Cyrotor.Mercury.Interop.EmpireMiscFlags.Secularist;
	}
}
