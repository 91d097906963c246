// Stand-in for the game's interop type CulturalConversionEndedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CulturalConversionEndedNotificationData
	{
		public int EmpireIndex;

		public int TerritoryIndex;
	}
}
