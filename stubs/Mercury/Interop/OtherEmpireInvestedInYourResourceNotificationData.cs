// Stand-in for the game's interop type OtherEmpireInvestedInYourResourceNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct OtherEmpireInvestedInYourResourceNotificationData
	{
		public Cyrotor.FixedPoint MoneyGained;

		public int OtherEmpireIndex;

		public Cyrotor.Mercury.Data.Simulation.ResourceType ResourceType;

		public int TileIndex;
	}
}
