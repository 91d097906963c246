// Stand-in for the game AI's view of an empire.
using Cyrotor.Mercury.Interop.AI.Data;

namespace Cyrotor.Mercury.Interop.AI.Entities
{
	public class Empire
	{
		public int EmpireIndex;
		public DiplomaticEmbassy[] EmbassiesByEmpireIndex = new DiplomaticEmbassy[0];
		public Settlement[] Settlements = new Settlement[0];
	}
}
