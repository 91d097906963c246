// Stand-in for the game's interop type EmpireHasBeenEliminatedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EmpireHasBeenEliminatedNotificationData
	{
		public int EliminatedEmpireIndex;

		public int EliminationInitiator;
	}
}
