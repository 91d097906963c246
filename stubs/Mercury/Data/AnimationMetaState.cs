// Stand-in for the game's data AnimationMetaState.
namespace Cyrotor.Mercury.Data
{
	public enum AnimationMetaState
	{
		None = 0,
		Unknown = 1,
		HealthySafe = 2,
		HealthyCharged = 3,
		Clash = 4,
		Safe = 5,
		Prepared = 6,
		InitialValue = 7,
		Peace = 8,
		Clashing = 9,
		Melee = 10,
		Invalid = 11,
		Ranged = 12,
		InFormationIdle = 13,
		Charge = 14,
		IdleDefend = 15,
		Attack = 16,
		IdleAsFighter = 17,
		Defend = 18,
		Protect = 19,
		Protecting = 20,
	}
}
