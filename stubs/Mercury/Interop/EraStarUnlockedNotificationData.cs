// Stand-in for the game's interop type EraStarUnlockedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EraStarUnlockedNotificationData
	{
		public int EraIndex;

		public Cyrotor.StaticString EraStarDefinitionName;
	}
}
