// Stand-in for the game's data GameScenarioDefinition.
namespace Cyrotor.Mercury.Data.Scenario
{
	public class GameScenarioDefinition
	{
	}
}
