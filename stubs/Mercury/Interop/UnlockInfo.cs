// Stand-in for the game's interop type UnlockInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct UnlockInfo
	{
		public Cyrotor.FixedPoint Amount;

		public Cyrotor.Mercury.Data.Simulation.UnlockCategory UnlockCategory;

		public Cyrotor.StaticString UnlockElementName;

		public Cyrotor.Mercury.Data.Simulation.UnlockTypes UnlockType;
	}
}
