// Stand-in for the game's data DistrictInactiveFlags.
namespace Cyrotor.Mercury.Data.Simulation
{
	[System.Flags]
	public enum DistrictInactiveFlags
	{
		None = 0,
	}
}
