// Stand-in for the game's data GameEntityLocalizationTag.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum GameEntityLocalizationTag
	{
		None = 0,
		Capacity_Attack = 1,
	}
}
