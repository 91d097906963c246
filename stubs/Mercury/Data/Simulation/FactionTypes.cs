// Stand-in for the game's data FactionTypes.
namespace Cyrotor.Mercury.Data.Simulation
{
	[System.Flags]
	public enum FactionTypes
	{
		None = 0,
		Major = 1 << 0,
		Minor = 1 << 1,
		MinorCrisis = 1 << 2,
		Abomination = 1 << 3,
		Generic = 1 << 4,
		Auto = 1 << 5,
		UI = 1 << 6,
	}
}
