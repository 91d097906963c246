// Stand-in for the game's interop type DiplomaticFirstMeetNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DiplomaticFirstMeetNotificationData
	{
		public int OtherEmpireIndex;
	}
}
