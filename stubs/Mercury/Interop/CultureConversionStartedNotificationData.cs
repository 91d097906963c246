// Stand-in for the game's interop type CultureConversionStartedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CultureConversionStartedNotificationData
	{
		public int ContestantIndex;

		public short NumberOfTurnBeforeConversion;

		public int TerritoryIndex;
	}
}
