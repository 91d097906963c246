// Stand-in for the game's data PathArmyActionConditionFlags.
namespace Cyrotor.Mercury.Data.Tutorial
{
	[System.Flags]
	public enum PathArmyActionConditionFlags
	{
		None = 0,
		AlreadyAtWarAccepted = 1 << 0,
		SiegeBreakAccepted = 1 << 1,
		RansackDestroyAccepted = 1 << 2,
		IsAction = 1 << 3,
	}
}
