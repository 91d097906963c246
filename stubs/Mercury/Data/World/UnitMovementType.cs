// Stand-in for the game's data UnitMovementType.
namespace Cyrotor.Mercury.Data.World
{
	public enum UnitMovementType
	{
		None = 0,
		Attack,
		Move,
		Stop,
		WillJog,
		CanJog,
		CanRun,
		Idle,
		Strafe,
		Charge,
		Run,
		March,
		Assault,
		ForceCharge,
		Air,
		Land,
		RunOrChargeOrSprint,
		Walk,
		Unknown,
		BankingLeft,
		Slow,
		Standard,
		Fast,
		Normal,
		Sprint,
	}
}
