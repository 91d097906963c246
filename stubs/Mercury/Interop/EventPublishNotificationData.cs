// Stand-in for the game's interop type EventPublishNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EventPublishNotificationData
	{
		public string PostMessage;

		public Cyrotor.Mercury.Data.Simulation.SharedStateEventDefinition SharedStateEventDefinition;
	}
}
