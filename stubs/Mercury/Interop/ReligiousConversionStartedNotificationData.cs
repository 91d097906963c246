// Stand-in for the game's interop type ReligiousConversionStartedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ReligiousConversionStartedNotificationData
	{
		public int ConversionTime;

		public int ReligionName;

		public int TerritoryIndex;
	}
}
