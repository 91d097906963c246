// Stand-in for the game's simulation flags TransitionFlags and DestinationFlags of a path step.
namespace Cyrotor.Mercury.Simulation
{
	[System.Flags]
	public enum TransitionFlags
	{
		None = 0
	}

	[System.Flags]
	public enum DestinationFlags
	{
		None = 0,
		Passable = 1,
		Stoppable = 2
	}
}
