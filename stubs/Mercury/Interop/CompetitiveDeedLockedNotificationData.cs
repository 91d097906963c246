// Stand-in for the game's interop type CompetitiveDeedLockedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CompetitiveDeedLockedNotificationData
	{
		public int CompetitiveDeedIndex;
	}
}
