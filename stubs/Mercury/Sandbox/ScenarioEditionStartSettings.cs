// Stand-in for the game's sandbox start settings of a scenario opened for edition.
using Cyrotor.Mercury.Data.Scenario;
using Cyrotor.Mercury.WorldGenerator;

namespace Cyrotor.Mercury.Sandbox
{
	public class ScenarioEditionStartSettings : SandboxStartSettings
	{
		public StaticString ScenarioName;

		public string SerializedEditionOrders;

		public static ScenarioEditionStartSettings Create(GameScenarioDefinition scenarioDefinition, WorldGeneratorOutput worldGeneratorOutput, string serializedEditionOrders)
		{
			return new ScenarioEditionStartSettings
			{
				ScenarioName = scenarioDefinition?.Name,
				WorldGeneratorOutput = worldGeneratorOutput,
				SerializedEditionOrders = serializedEditionOrders,
				StartingSymbols = new StaticString[0]
			};
		}
	}
}
