// Stand-in for the game's data UnitFamilyDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class UnitFamilyDefinition : OdinDatatableElement
	{
		public ConstructibleFamilyLevel<UnitDefinition>[] ConstructiblesByLevel = new ConstructibleFamilyLevel<UnitDefinition>[0];
		public int LevelCount;
		public Cyrotor.StaticString NextFamilyName;
	}
}
