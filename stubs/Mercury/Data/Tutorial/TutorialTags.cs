// Stand-in for the game's data TutorialTags.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public class TutorialTags
	{
	}
}
