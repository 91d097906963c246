// Stand-in for the game's interop type TechnologyCompletedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TechnologyCompletedNotificationData
	{
		public Cyrotor.StaticString TechnologyDefinitionName;

		public Cyrotor.Mercury.Interop.UnlockInfo[] UnlockInfo;
	}
}
