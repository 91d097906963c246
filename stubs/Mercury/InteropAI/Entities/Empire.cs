// Stand-in for the game AI's view of an empire.
using Cyrotor.Mercury.Interop.AI.Data;

namespace Cyrotor.Mercury.Interop.AI.Entities
{
	public class Empire
	{
		public int EmpireIndex;
		public Cyrotor.Mercury.Data.AI.Archetype Archetypes;
		public Cyrotor.Mercury.Data.AI.Bias Biases;
		public Settlement[] Settlements = new Settlement[0];
		public DiplomaticEmbassy[] EmbassiesByEmpireIndex = new DiplomaticEmbassy[0];
	}
}
