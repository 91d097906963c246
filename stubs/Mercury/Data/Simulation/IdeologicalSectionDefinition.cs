// Stand-in for the game's data IdeologicalSectionDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class IdeologicalSectionDefinition : OdinDatatableElement
	{
		public Cyrotor.Mercury.Data.Simulation.SimulationEventEffect[] Effects;
		public int MaxValue;
		public int MinValue;
	}
}
