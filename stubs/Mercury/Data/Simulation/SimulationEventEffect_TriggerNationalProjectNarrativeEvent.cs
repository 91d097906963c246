// Stand-in for the game's data SimulationEventEffect_TriggerNationalProjectNarrativeEvent.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_TriggerNationalProjectNarrativeEvent : SimulationEventEffect
	{
		public DatatableElementReference NarrativeEvent;
	}
}
