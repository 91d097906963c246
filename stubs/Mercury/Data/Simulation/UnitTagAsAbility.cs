// Stand-in for the game's data UnitTagAsAbility.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum UnitTagAsAbility
	{
		None = 0,
		CanPatrol = 1,
		CanAirStrike = 2,
		CanLaunchNuclearStrike = 3,
		CanLaunchMissileStrike = 4,
		CanFoundInWater = 5,
		CanBomb = 6,
		CanAirExploration = 7,
		MissileStrike = 8,
		NuclearStrike = 9,
	}
}
