// Stand-in for the game's interop type YourEmpireHasBeenEliminatedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct YourEmpireHasBeenEliminatedNotificationData
	{
		public int EliminationInitiator;
	}
}
