// Stand-in for the game's data CivicDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class CivicDefinition
	{
	}
}
