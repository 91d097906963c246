// Stand-in for the game's data TutorialLevel.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public enum TutorialLevel
	{
		None = 0,
		Novice = 1,
		Expert = 2,
		Advanced = 3,
		Beginner = 4,
		AffectUnits = 5,
		MandatoryLocalImpact = 6,
		BeginnerTop = 7,
		IntermediateBasics = 8,
		Intermediate = 9,
		GenerateFailures = 10,
	}
}
