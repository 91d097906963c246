// Stand-in for the game's data NavalUnitDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class NavalUnitDefinition
	{
	}
}
