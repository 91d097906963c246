// Stand-in for the game's data DistrictAudioFlags.
namespace Cyrotor.Mercury.Data.Audio
{
	[System.Flags]
	public enum DistrictAudioFlags
	{
		None = 0,
		Base = 1 << 0,
		District = 1 << 1,
		LayersMask = 1 << 2,
		Food = 1 << 3,
		Industry = 1 << 4,
		Money = 1 << 5,
		Science = 1 << 6,
	}
}
