// Stand-in for the game's data TutorialHighlightDefinition.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public class TutorialHighlightDefinition
	{
	}
}
