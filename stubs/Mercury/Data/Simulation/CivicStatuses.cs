// Stand-in for the game's data CivicStatuses.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum CivicStatuses
	{
		Unknown,
		Available,
		Enacted,
		Locked,
		Researched,
		None,
		Unlocked,
		Activated,
		Unavailable,
		Undoable,
		DecisionTaken,
		Current = Enacted,
		Cancelable = Undoable,
		Legal = Available,
	}
}
