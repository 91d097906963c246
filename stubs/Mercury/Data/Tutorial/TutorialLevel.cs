// Stand-in for the game's data TutorialLevel: one bit a level, as the tutorial helper indexes them.
namespace Cyrotor.Mercury.Data.Tutorial
{
	[System.Flags]
	public enum TutorialLevel
	{
		None = 0,
		Novice = 1,
		Expert = 2,
		Advanced = 4,
		Beginner = 8,
		AffectUnits = 16,
		MandatoryLocalImpact = 32,
		BeginnerTop = 64,
		IntermediateBasics = 128,
		Intermediate = 256,
		GenerateFailures = 512,
	}
}
