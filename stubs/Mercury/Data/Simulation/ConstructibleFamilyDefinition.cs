// Stand-in for the game's data ConstructibleFamilyDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class ConstructibleFamilyDefinition : OdinDatatableElement
	{
		public int LevelCount;

		public Cyrotor.Mercury.Data.Simulation.ConstructibleDefinition GetDowngradeOf(Cyrotor.Mercury.Data.Simulation.ConstructibleDefinition arg0)
		{
			return default;
		}

		public Cyrotor.Mercury.Data.Simulation.ConstructibleDefinition GetUpgradeOf(Cyrotor.Mercury.Data.Simulation.ConstructibleDefinition arg0)
		{
			return default;
		}
	}
}
