// Stand-in for the game's interop type PopulationGainNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct PopulationGainNotificationData
	{
		public float PopulationGain;

		public string SettlementName;

		public Cyrotor.Mercury.WorldPosition SettlementPosition;
	}
}
