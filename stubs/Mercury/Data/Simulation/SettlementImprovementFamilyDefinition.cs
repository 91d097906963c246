// Stand-in for the game's data SettlementImprovementFamilyDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SettlementImprovementFamilyDefinition : OdinDatatableElement
	{
		public dynamic ConstructiblesByLevel;
		public bool IsObsolete;
		public int LevelCount;
	}
}
