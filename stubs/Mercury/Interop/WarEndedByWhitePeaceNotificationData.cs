// Stand-in for the game's interop type WarEndedByWhitePeaceNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class WarEndedByWhitePeaceNotificationData
	{
		public int OtherEmpireIndex;
	}
}
