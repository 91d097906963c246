// Stand-in for the game's data TechnologyDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class TechnologyDefinition
	{
	}
}
