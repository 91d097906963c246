// Stand-in for the game's interop type DemandsReceivedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class DemandsReceivedNotificationData
	{
		public object DemandGain;

		public object DemandGainType;

		public int OtherEmpireIndex;

	}
}
