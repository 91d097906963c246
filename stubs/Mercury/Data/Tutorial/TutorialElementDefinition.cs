// Stand-in for the game's data TutorialElementDefinition.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public class TutorialElementDefinition
	{
	}
}
