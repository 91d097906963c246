// Stand-in for the game's data AchievementDefinition.
namespace Cyrotor.Mercury.Data.AI
{
	public class AchievementDefinition
	{
	}
}
