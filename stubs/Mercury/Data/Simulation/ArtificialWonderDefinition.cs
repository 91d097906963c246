// Stand-in for the game's data ArtificialWonderDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class ArtificialWonderDefinition : EmpireWideConstructionDefinition
	{
		public struct ArchetypeWeight
		{
		}

		public dynamic Archetypes;
		public bool Hidden;
		public bool IsObsolete;
		public Cyrotor.Mercury.Data.Simulation.SimulationEventEffect[] SimulationEventEffects;
	}
}
