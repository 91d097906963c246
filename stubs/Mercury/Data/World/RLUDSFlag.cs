// Stand-in for the game's data RLUDSFlag.
namespace Cyrotor.Mercury.Data.World
{
	[System.Flags]
	public enum RLUDSFlag
	{
		None = 0,
		LeftUp = 1 << 0,
		RightUp = 1 << 1,
		LeftDown = 1 << 2,
		RightDown = 1 << 3,
		Bonus = 1 << 4,
		Up = 1 << 5,
		Down = 1 << 6,
		Stab = 1 << 7,
		Mask = 1 << 8,
	}
}
