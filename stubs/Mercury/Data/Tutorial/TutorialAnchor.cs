// Stand-in for the game's data TutorialAnchor.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public enum TutorialAnchor
	{
		None = 0,
		CenterHorizontal = 1,
		TopInner = 2,
		BottomInner = 3,
		LeftInner = 4,
		RightInner = 5,
	}
}
