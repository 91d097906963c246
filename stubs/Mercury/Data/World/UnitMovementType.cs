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
		Assault,
		ForceCharge,
		Air,
		Land,
		RunOrChargeOrSprint,
		Unknown,
		BankingLeft,
		Slow,
		Standard,
		Fast,
		Normal,
		Sprint,
		// The movement state machine starts the walk, jog and run free events on these values.
		Walk = WillJog,
		March = CanJog,
		Run = CanRun,
	}
}
