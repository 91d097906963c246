// Stand-in for the game's data SimulationEventEffect_TriggerNarrativeEvent.
using System.Collections.Generic;
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_TriggerNarrativeEvent : SimulationEventEffect
	{
		public List<PossibleConsequence> PossibleConsequences = new List<PossibleConsequence>();

		public class PossibleConsequence
		{
			public DatatableElementReference NarrativeEventDefinition;
		}
	}
}
