// Stand-in for the game's data ScenarioUIMapper.
namespace Cyrotor.Mercury.Data.Scenario
{
	public class ScenarioUIMapper : Cyrotor.UI.UIMapper
	{
		public string HistoricalDescription;
	}
}
