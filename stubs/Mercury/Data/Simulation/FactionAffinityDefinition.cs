// Stand-in for the game's data FactionAffinityDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class FactionAffinityDefinition
	{
	}
}
