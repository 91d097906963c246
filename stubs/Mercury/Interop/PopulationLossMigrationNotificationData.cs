// Stand-in for the game's interop type PopulationLossMigrationNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct PopulationLossMigrationNotificationData
	{
		public float PopulationLoss;

		public string SettlementName;

		public Cyrotor.Mercury.WorldPosition SettlementPosition;
	}
}
