// Stand-in for the game's data ChoreographyCompatibilityFlag.
namespace Cyrotor.Mercury.Data.World
{
	[System.Flags]
	public enum ChoreographyCompatibilityFlag
	{
		None = 0,
		MeleeOnly = 1 << 0,
		RangeOnly = 1 << 1,
		OneVsOne = 1 << 2,
	}
}
