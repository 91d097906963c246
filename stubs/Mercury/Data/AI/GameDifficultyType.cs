// Stand-in for the game's data GameDifficultyType.
namespace Cyrotor.Mercury.Data.AI
{
	public enum GameDifficultyType
	{
		None = 0,
	}
}
