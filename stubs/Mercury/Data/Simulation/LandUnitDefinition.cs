// Stand-in for the game's data LandUnitDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class LandUnitDefinition : UnitDefinition
	{
	}
}
