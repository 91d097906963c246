// Stand-in for the game's data FIMSFlags.
namespace Cyrotor.Mercury.Data.Simulation
{
	[System.Flags]
	public enum FIMSFlags
	{
		None = 0,
		DisplayAll = 1 << 0,
		Food = 1 << 1,
		Industry = 1 << 2,
		Money = 1 << 3,
		Science = 1 << 4,
		PublicOrder = 1 << 5,
		Faith = 1 << 6,
		Influence = 1 << 7,
		Cultural = 1 << 8,
		Happiness = 1 << 9,
		Research = 1 << 10,
		Growth = 1 << 11,
		All = 1 << 12,
	}
}
