// Stand-in for the game's interop enum ActionStatus.
namespace Cyrotor.Mercury.Interop
{
	public enum ActionStatus
	{
		None,
		PathfindingAccepted,
		Pending,
		Active,
		Running,
		Finished
	}
}
