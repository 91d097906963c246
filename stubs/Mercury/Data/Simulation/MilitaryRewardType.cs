// Stand-in for the game's data MilitaryRewardType.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum MilitaryRewardType
	{
		None = 0,
		Science = 1,
		Food = 2,
		Money = 3,
		Influence = 4,
		Fame = 5,
		Resources = 6,
		Gold = 7,
		Favours = 8,
		Population = 9,
	}
}
