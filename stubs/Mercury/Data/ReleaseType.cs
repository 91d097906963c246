// Stand-in for the game's data ReleaseType.
namespace Cyrotor.Mercury.Data
{
	public enum ReleaseType
	{
		None = 0,
		HealthZero = 1,
		Killed = 2,
		Traveled = 3,
		Disappeared = 4,
		Heal = 5,
		Upgraded = 6,
	}
}
