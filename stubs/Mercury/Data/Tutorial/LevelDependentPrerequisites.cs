// Stand-in for the game's data LevelDependentPrerequisites.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public struct LevelDependentPrerequisites
	{
	}
}
