// Stand-in for the game's data PawnAnimationCapabilityProfileType.
namespace Cyrotor.Mercury.Data
{
	[System.Flags]
	public enum PawnAnimationCapabilityProfileType
	{
		None = 0,
		BigPawn = 1 << 0,
		BigPawnRanged = 1 << 1,
		Hero = 1 << 2,
		LargeAnimal = 1 << 3,
		HugeAnimal = 1 << 4,
		Chariot = 1 << 5,
		Melee = 1 << 6,
		RangedWithDual = 1 << 7,
		RangedWithMelee = 1 << 8,
		FortDefense = 1 << 9,
		Ranged = 1 << 10,
		Cavalry = 1 << 11,
		MammothRider = 1 << 12,
	}
}
