/*
 * End-game failure causes with power-of-two values: none, local empire dead, and the pollution end
 * condition.
 */
namespace Cyrotor.Mercury.UI
{
	public enum UIEndGameFailureFlags
	{
		None = 0x0,
		LocalEmpireIsDead = 0x1,
		EndGameConditionPollution = 0x2
	}
}
