// Stand-in for the game's simulation flags TransitionFlags and DestinationFlags of a path step.
namespace Cyrotor.Mercury.Simulation
{
	[System.Flags]
	public enum TransitionFlags
	{
		None = 0,
		Embark = 1 << 0,
		Move = 1 << 1,
		Debark = 1 << 2,
		ClimbWall = 1 << 3,
		EnterRiver = 1 << 4,
		Blocked = 1 << 5,
		ChangeBattleRound = 1 << 6,
		ZoneOfControlAll = 1 << 7,
		Teleport = 1 << 24
	}

	[System.Flags]
	public enum DestinationFlags
	{
		None = 0,
		Passable = 1,
		Stoppable = 2
	}
}
