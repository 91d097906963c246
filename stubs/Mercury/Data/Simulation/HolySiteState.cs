// Stand-in for the game's data HolySiteState.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum HolySiteState
	{
		None = 0,
		Inactive = 1,
		Active = 2,
	}
}
