// Stand-in for the game's data TutorialCategory.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public enum TutorialCategory
	{
		None = 0,
		All = 1,
		CameraMovements = 2,
		Any = 3,
	}
}
