// Stand-in for the game's interop type EraStarUnlockedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EraStarUnlockedNotificationData
	{
		public int EraIndex;

		public Cyrotor.StaticString EraStarDefinitionName;
	}
}
