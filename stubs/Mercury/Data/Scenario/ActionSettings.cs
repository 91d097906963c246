// Stand-in for the game's scenario settings of actions.
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.Data.Scenario
{
	public class ActionSettings
	{
		public bool IsActionValid(ActionType actionType)
		{
			return true;
		}
	}
}
