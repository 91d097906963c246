// Stand-in for the game's sandbox start settings of a scenario opened for edition.
using Cyrotor.Mercury.Data.Scenario;
using Cyrotor.Mercury.WorldGenerator;

namespace Cyrotor.Mercury.Sandbox
{
	public class ScenarioEditionStartSettings : SandboxStartSettings
	{
		public static ScenarioEditionStartSettings Create(GameScenarioDefinition scenarioDefinition, WorldGeneratorOutput worldGeneratorOutput, string serializedEditionOrders)
		{
			return new ScenarioEditionStartSettings
			{
				WorldGeneratorOutput = worldGeneratorOutput,
				NumberOfMajorEmpires = scenarioDefinition != null && scenarioDefinition.MajorEmpires != null ? scenarioDefinition.MajorEmpires.Length : 0,
				StartingSymbols = new StaticString[scenarioDefinition != null && scenarioDefinition.MajorEmpires != null ? scenarioDefinition.MajorEmpires.Length : 0]
			};
		}
	}
}
