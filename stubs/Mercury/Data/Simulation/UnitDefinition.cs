// Stand-in for the game's data UnitDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class UnitDefinition
	{
	}
}
