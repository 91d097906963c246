// Stand-in for the game's data UnitSpawnType.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum UnitSpawnType
	{
		None = 0,
		Land = 1,
		Naval = 2,
		AI = 3,
		Landing = 4,
	}
}
