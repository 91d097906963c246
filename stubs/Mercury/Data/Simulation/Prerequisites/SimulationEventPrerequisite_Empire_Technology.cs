// Stand-in for the game's data SimulationEventPrerequisite_Empire_Technology.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public class SimulationEventPrerequisite_Empire_Technology : SimulationEventPrerequisite
	{
		public DatatableElementReference Technology;
	}
}
