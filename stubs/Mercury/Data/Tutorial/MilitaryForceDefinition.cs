// Stand-in for the game's data MilitaryForceDefinition.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public class MilitaryForceDefinition : Cyrotor.Mercury.Data.OdinDatatableElement
	{
		public Cyrotor.Mercury.Data.Simulation.UnitDefinition GetUnitDefinition(Cyrotor.StaticString arg0)
		{
			return default;
		}
	}
}
