// Stand-in for the game's interop type ReligiousConversionStartedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ReligiousConversionStartedNotificationData
	{
		public object ConversionTime;

		public object ReligionName;

		public int TerritoryIndex;

	}
}
