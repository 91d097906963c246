// Stand-in for the game's data AbilityType: the index of an ability tag of a unit definition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum AbilityType
	{
		AbilityAirStrike = 1,
		AbilityNuclearStrike = 17,
		AbilityMissileStrike = 18,
		AbilityPatrol = 19,
	}
}
