// Stand-in for the game's interop type FameChallengeResultNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct FameChallengeResultNotificationData
	{
		public int FameGain;
	}
}
