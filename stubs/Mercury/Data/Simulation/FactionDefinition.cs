// Stand-in for the game's data FactionDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class FactionDefinition
	{
	}
}
