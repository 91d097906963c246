// Stand-in for the game's data GameScenarioDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Scenario
{
	public class GameScenarioDefinition : DatatableElement
	{
	}
}
