// Stand-in for the game's data ArtificialWonderDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class ArtificialWonderDefinition : EmpireWideConstructionDefinition
	{
		public struct ArchetypeWeight
		{
			public Cyrotor.Mercury.Data.AI.Archetype Archetype;
			public float Weight;
		}

		public ArchetypeWeight[] Archetypes;
		public bool Hidden;
		public bool IsObsolete;
		public Cyrotor.Mercury.Data.Simulation.SimulationEventEffect[] SimulationEventEffects;
	}
}
