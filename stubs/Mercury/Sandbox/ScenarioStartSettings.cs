// Stand-in for the game's sandbox start settings of a scenario.
namespace Cyrotor.Mercury.Sandbox
{
	public class ScenarioStartSettings : SandboxStartSettings
	{
		public StaticString ScenarioName;
	}
}
