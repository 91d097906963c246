// Stand-in for the game's data TreatyType.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum TreatyType
	{
		None = 0,
		Cooperation = 1,
		DefensivePact = 2,
		DefendedPact = 3,
		Accord = 4,
		EndCrisisTreaty = 5,
		PeaceTreaty = 6,
		Surrender = 7,
		Vassalization = 8,
	}
}
