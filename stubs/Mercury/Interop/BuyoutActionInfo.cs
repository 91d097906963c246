// Stand-in for the game's interop type BuyoutActionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BuyoutActionInfo
	{
		public Cyrotor.Mercury.Interop.ActionUnlockInfo ActionUnlockInfo;

		public Cyrotor.Mercury.Simulation.FailureFlags FailureFlags;

		public bool IsValid;
	}
}
