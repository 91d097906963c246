// Stand-in for the game's interop type EndGameNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EndGameNotificationData
	{
		public System.Enum EndGameCause;
	}
}
