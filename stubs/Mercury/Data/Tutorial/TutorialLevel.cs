// Stand-in for the game's data TutorialLevel.
namespace Cyrotor.Mercury.Data.Tutorial
{
	[System.Flags]
	public enum TutorialLevel
	{
		None = 0,
		Novice = 1 << 0,
		Expert = 1 << 1,
		Advanced = 1 << 2,
		Beginner = 1 << 3,
		AffectUnits = 1 << 4,
		MandatoryLocalImpact = 1 << 5,
		BeginnerTop = 1 << 6,
		IntermediateBasics = 1 << 7,
		Intermediate = 1 << 8,
		GenerateFailures = 1 << 9,
	}
}
