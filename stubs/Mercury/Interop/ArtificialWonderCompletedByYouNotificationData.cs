// Stand-in for the game's interop type ArtificialWonderCompletedByYouNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ArtificialWonderCompletedByYouNotificationData
	{
		public int ArtificialWonderIndex;

		public Cyrotor.FixedPoint FameGain;
	}
}
