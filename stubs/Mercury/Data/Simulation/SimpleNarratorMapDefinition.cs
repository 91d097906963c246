// Stand-in for the game's data SimpleNarratorMapDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimpleNarratorMapDefinition
	{
	}
}
