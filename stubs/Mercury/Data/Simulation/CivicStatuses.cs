// Stand-in for the game's data CivicStatuses.
namespace Cyrotor.Mercury.Data.Simulation
{
	[System.Flags]
	public enum CivicStatuses
	{
		None = 0,
		Locked = 1 << 0,
		Unlocked = 1 << 1,
		Activated = 1 << 2,
		Unknown = 1 << 3,
		Enacted = 1 << 4,
		Available = 1 << 5,
		Researched = 1 << 6,
		Unavailable = 1 << 7,
		Current = 1 << 8,
		Cancelable = 1 << 9,
		Undoable = 1 << 10,
		Legal = 1 << 11,
		DecisionTaken = 1 << 12,
	}
}
