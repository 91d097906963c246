// Stand-in for the game's interop type DiplomaticStateChangedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class DiplomaticStateChangedNotificationData
	{
		public int OtherEmpireIndex;
	}
}
