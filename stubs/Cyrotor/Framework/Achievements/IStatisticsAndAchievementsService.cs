// Stand-in for the framework's statistics and achievements service.
namespace Cyrotor.Framework.Achievements
{
	public enum SetStatisticMode
	{
		SetValue,
		AddToValue
	}

	public interface IStatisticsAndAchievementsService : IService
	{
		void SetStatistic(StaticString name, float value, SetStatisticMode mode);

		bool TryGetStatistic(StaticString name, ref double value);
	}
}
