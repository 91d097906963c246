/*
 * Service contract that holds a scenario definition and edition state, exports a scenario as an
 * AsyncOperation, and reads empire identifiers from a definition.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Scenario;

namespace Cyrotor.Mercury.Game
{
	public interface IGameScenarioService : IService
	{
		GameScenarioDefinition GameScenarioDefinition { get; set; }

		bool IsScenarioEdition { get; set; }

		string SerializedEditionOrders { get; set; }

		AsyncOperation ExportScenario();

		string[] RetrieveEmpireUniqueIdentiferFrom(GameScenarioDefinition scenarioDefinition);
	}
}
