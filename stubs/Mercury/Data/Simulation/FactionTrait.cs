// Stand-in for the game's data FactionTrait.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class FactionTrait : OdinDatatableElement
	{
		public bool Hidden;
		public bool IsPrehistoric;
		public Cyrotor.StaticString Name;
		public Cyrotor.Mercury.Data.Simulation.SimulationEventEffect[] SimulationEventEffects;
	}
}
