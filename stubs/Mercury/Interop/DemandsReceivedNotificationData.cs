// Stand-in for the game's interop type DemandsReceivedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DemandsReceivedNotificationData
	{
		public Cyrotor.Mercury.Interop.DemandGain DemandGain;

		public Cyrotor.Mercury.Interop.DemandGainType DemandGainType;

		public int OtherEmpireIndex;
	}
}
