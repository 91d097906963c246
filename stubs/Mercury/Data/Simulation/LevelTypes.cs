// Stand-in for the game's data LevelTypes.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum LevelTypes
	{
		None = 0,
		Upgrade = 1,
		Obsolete = 2,
	}
}
