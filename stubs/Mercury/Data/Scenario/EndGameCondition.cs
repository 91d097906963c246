// Stand-in for the game's data base of a scenario's end game conditions.
namespace Cyrotor.Mercury.Data.Scenario
{
	public abstract class EndGameCondition
	{
	}
}
