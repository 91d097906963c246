// Stand-in for the game's data SettlerUnitDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SettlerUnitDefinition : UnitDefinition
	{
		public Cyrotor.Framework.DatatableElementReference SettlerStartingPack;
	}
}
