// Stand-in for the game's data AirUnitDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class AirUnitDefinition
	{
	}
}
