// Stand-in for the game's data PawnAnimationCapability.
namespace Cyrotor.Mercury.Data.World
{
	[System.Flags]
	public enum PawnAnimationCapability : long
	{
		None = 0,
		RangedMagicalAttack = 1L << 0,
		MeleeAttack = 1L << 1,
		Turn = 1L << 2,
		Requires = 1L << 3,
		Alt = 1L << 4,
		Required = 1L << 5,
		BlendIdle = 1L << 6,
		AnimatorOverride = 1L << 7,
		Death = 1L << 8,
		Protect = 1L << 9,
		UseSixthVariation = 1L << 10,
		Idle = 1L << 11,
		UseDisciplinedVariation = 1L << 12,
		Charge = 1L << 13,
		IdleAlt = 1L << 14,
		Move = 1L << 15,
		Hit = 1L << 16,
		ChargeReception = 1L << 17,
		PreparedIdle = 1L << 18,
		IdleVariation = 1L << 19,
		RandomAttackIdle = 1L << 20,
		Fallback_ProtectFront = 1L << 21,
		ReactionsHit = 1L << 22,
		PreparedAttack = 1L << 23,
		Allowed = 1L << 24,
		MetaStateMask = 1L << 25,
		VariationContinuous = 1L << 26,
		AttackVariationContinuous = 1L << 27,
		VariationDiscrete = 1L << 28,
		PreparedAttackLoop = 1L << 29,
		SimpleAttack = 1L << 30,
		ProjectileLoopFixPosition = 1L << 31,
	}
}
