// Stand-in for the game's data PawnAnimationCapability.
namespace Cyrotor.Mercury.Data.World
{
	[System.Flags]
	public enum PawnAnimationCapability
	{
		None = 0,
		RangedMagicalAttack = 1 << 0,
		MeleeAttack = 1 << 1,
		Turn = 1 << 2,
		Requires = 1 << 3,
		Alt = 1 << 4,
		Required = 1 << 5,
		BlendIdle = 1 << 6,
		AnimatorOverride = 1 << 7,
		Death = 1 << 8,
		Protect = 1 << 9,
		UseSixthVariation = 1 << 10,
		Idle = 1 << 11,
		UseDisciplinedVariation = 1 << 12,
		Charge = 1 << 13,
		IdleAlt = 1 << 14,
		Move = 1 << 15,
		Hit = 1 << 16,
		ChargeReception = 1 << 17,
		PreparedIdle = 1 << 18,
		IdleVariation = 1 << 19,
		RandomAttackIdle = 1 << 20,
		Fallback_ProtectFront = 1 << 21,
		ReactionsHit = 1 << 22,
		PreparedAttack = 1 << 23,
		Allowed = 1 << 24,
		MetaStateMask = 1 << 25,
		VariationContinuous = 1 << 26,
		AttackVariationContinuous = 1 << 27,
		VariationDiscrete = 1 << 28,
		PreparedAttackLoop = 1 << 29,
		SimpleAttack = 1 << 30,
	}
}
