// Stand-in for the game's interop type ArmyStartsStealingTerritoryNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ArmyStartsStealingTerritoryNotificationData
	{
		public int OtherEmpireIndex;

		public int TerritoryIndex;
	}
}
