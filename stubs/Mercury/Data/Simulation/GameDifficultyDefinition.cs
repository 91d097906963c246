// Stand-in for the game's data GameDifficultyDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class GameDifficultyDefinition
	{
	}
}
