// Stand-in for the game's interop type CulturalOsmosisEventTriggeredNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CulturalOsmosisEventTriggeredNotificationData
	{
		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
