// Stand-in for the game's interop type PopulationLossStarvationNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct PopulationLossStarvationNotificationData
	{
		public float PopulationLoss;

		public string SettlementName;

		public Cyrotor.Mercury.WorldPosition SettlementPosition;
	}
}
