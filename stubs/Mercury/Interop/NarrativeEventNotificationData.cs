// Stand-in for the game's interop type NarrativeEventNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct NarrativeEventNotificationData : IInfoWithSimulationEntityGUID
	{
		public Cyrotor.StaticString NarrativeEventDefinitionName;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID { get; set; }
	}
}
