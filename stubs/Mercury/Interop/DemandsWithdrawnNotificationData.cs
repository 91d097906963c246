// Stand-in for the game's interop type DemandsWithdrawnNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class DemandsWithdrawnNotificationData
	{
		public object DemandsCount;

		public int OtherEmpireIndex;
	}
}
