// Stand-in for the game's interop type ReligiousConversionEndedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ReligiousConversionEndedNotificationData
	{
		public int ReligionName;

		public int TerritoryIndex;
	}
}
