// Stand-in for the game's data RaiseArmyDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class RaiseArmyDefinition : Cyrotor.Mercury.Data.Simulation.ConstructibleDefinition
	{
		public Cyrotor.Framework.DatatableElementReference UnitToBuild;
	}
}
