// Stand-in for the game's data TechnologyStates.
namespace Cyrotor.Mercury.Data.Tutorial
{
	[System.Flags]
	public enum TechnologyStates
	{
		None = 0,
		Unlocked = 1 << 0,
		Locked = 1 << 1,
		AlreadyUnlocked = 1 << 2,
		Available = 1 << 3,
		LockedByEra = 1 << 4,
		LockedByTechnology = 1 << 5,
		Completed = 1 << 6,
		Unknown = 1 << 7,
		Researched = 1 << 8,
		Unknown_BigClue = 1 << 9,
	}
}
