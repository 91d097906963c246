// Stand-in for the game's scenario settings of ideologies.
namespace Cyrotor.Mercury.Data.Scenario
{
	public class IdeologySettings
	{
		public bool EnableIdeologicalAxes = true;
	}
}
