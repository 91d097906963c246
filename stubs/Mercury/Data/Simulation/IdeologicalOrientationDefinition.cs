// Stand-in for the game's data IdeologicalOrientationDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class IdeologicalOrientationDefinition
	{
	}
}
