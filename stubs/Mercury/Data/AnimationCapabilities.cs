// Stand-in for the game's data AnimationCapabilities.
namespace Cyrotor.Mercury.Data
{
	[System.Flags]
	public enum AnimationCapabilities : ulong
	{
		None = 0,
		Attack = 1UL << 0,
		Defend = 1UL << 1,
		UnitIdleAlt = 1UL << 2,
	}
}
