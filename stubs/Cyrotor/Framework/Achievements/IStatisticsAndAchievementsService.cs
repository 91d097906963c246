// Stand-in for the framework's statistics and achievements service.
namespace Cyrotor.Framework.Achievements
{
	public interface IStatisticsAndAchievementsService : IService
	{
	}
}
