// Stand-in for the game's data RepeatableDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class RepeatableDefinition
	{
	}
}
