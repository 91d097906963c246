// Stand-in for the game's data UnitMovementType.
namespace Cyrotor.Mercury.Data.World
{
	[System.Flags]
	public enum UnitMovementType
	{
		None = 0,
		Attack = 1 << 0,
		Move = 1 << 1,
		Stop = 1 << 2,
		WillJog = 1 << 3,
		CanJog = 1 << 4,
		CanRun = 1 << 5,
		Idle = 1 << 6,
		Strafe = 1 << 7,
		Charge = 1 << 8,
		Run = 1 << 9,
		March = 1 << 10,
		Assault = 1 << 11,
		ForceCharge = 1 << 12,
		Air = 1 << 13,
		Land = 1 << 14,
		RunOrChargeOrSprint = 1 << 15,
		Walk = 1 << 16,
		Unknown = 1 << 17,
		BankingLeft = 1 << 18,
		Slow = 1 << 19,
		Standard = 1 << 20,
		Fast = 1 << 21,
		Normal = 1 << 22,
		Sprint = 1 << 23,
	}
}
