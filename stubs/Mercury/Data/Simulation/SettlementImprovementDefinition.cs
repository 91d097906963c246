// Stand-in for the game's data SettlementImprovementDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SettlementImprovementDefinition : ConstructibleDefinition
	{
		public Cyrotor.Mercury.Data.Simulation.ConstructibleCategory Category;
		public Cyrotor.StaticString Family;
		public int Level;
	}
}
