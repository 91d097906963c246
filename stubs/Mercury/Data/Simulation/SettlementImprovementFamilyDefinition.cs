// Stand-in for the game's data SettlementImprovementFamilyDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SettlementImprovementFamilyDefinition : OdinDatatableElement
	{
		public ConstructibleFamilyLevel<SettlementImprovementDefinition>[] ConstructiblesByLevel = new ConstructibleFamilyLevel<SettlementImprovementDefinition>[0];
		public bool IsObsolete;
		public int LevelCount;
	}
}
