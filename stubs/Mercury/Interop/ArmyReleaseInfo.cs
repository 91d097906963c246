// Stand-in for the game's interop type ArmyReleaseInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ArmyReleaseInfo
	{
		public Cyrotor.Mercury.Data.ReleaseType ReleaseType;
	}
}
