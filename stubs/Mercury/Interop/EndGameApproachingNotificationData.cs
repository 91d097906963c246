// Stand-in for the game's interop type EndGameApproachingNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EndGameApproachingNotificationData
	{
		public int[] EmpireIndexes;

		public System.Enum EndGameCause;

		public int NotificationType;

		public int TurnUntilEnd;
	}
}
