// Stand-in for the game's scenario entry: the faction a major empire of the scenario plays.
namespace Cyrotor.Mercury.Data.Scenario
{
	public class ScenarioMajorEmpire
	{
		public Cyrotor.Framework.DatatableElementReference FactionDefinition;
	}
}
