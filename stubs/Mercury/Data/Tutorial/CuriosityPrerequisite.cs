// Stand-in for the game's data CuriosityPrerequisite.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public class CuriosityPrerequisite
	{
	}
}
