// Stand-in for the game's interop type DemandsWithdrawnNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DemandsWithdrawnNotificationData
	{
		public int DemandsCount;

		public int OtherEmpireIndex;
	}
}
