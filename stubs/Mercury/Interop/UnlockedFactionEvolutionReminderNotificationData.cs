// Stand-in for the game's interop type UnlockedFactionEvolutionReminderNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class UnlockedFactionEvolutionReminderNotificationData
	{
		public static bool ReminderPeriod;
	}
}
