// Stand-in for the game's interop type WarDeclaredBetweenThirdPartiesNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct WarDeclaredBetweenThirdPartiesNotificationData
	{
		public int InitiatorEmpireIndex;

		public int OtherEmpireIndex;
	}
}
