// Stand-in for the game's interop type EventCompleteNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EventCompleteNotificationData
	{
		public string PostMessage;

		public Cyrotor.Mercury.Data.Simulation.SharedStateEventDefinition SharedStateEventDefinition;
	}
}
