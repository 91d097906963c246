// Stand-in for the game's interop type PopulationStolenNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct PopulationStolenNotificationData
	{
		public bool PopulationStolen;

		public ulong StealingSettlement;

		public ulong VictimSettlement;
	}
}
