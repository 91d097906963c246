// Stand-in for the game's data sizes of a tutorial text box.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public enum TutorialBoxSize
	{
		Default = 0,
	}
}
