// Stand-in for the game's data NarratorCivicDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class NarratorCivicDefinition
	{
	}
}
