// Stand-in for the game's data PollutionDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class PollutionDefinition
	{
	}
}
