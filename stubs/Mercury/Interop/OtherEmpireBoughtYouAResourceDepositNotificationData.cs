// Stand-in for the game's interop type OtherEmpireBoughtYouAResourceDepositNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct OtherEmpireBoughtYouAResourceDepositNotificationData
	{
		public int OtherEmpireIndex;

		public Cyrotor.Mercury.Data.Simulation.ResourceType ResourceType;

		public int TileIndex;
	}
}
