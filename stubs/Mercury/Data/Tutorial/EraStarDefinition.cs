// Stand-in for the game's data EraStarDefinition.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public struct EraStarDefinition
	{
	}
}
