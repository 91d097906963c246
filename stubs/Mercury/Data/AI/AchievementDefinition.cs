// Stand-in for the game's data AchievementDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.AI
{
	public class AchievementDefinition : OdinDatatableElement
	{
	}
}
