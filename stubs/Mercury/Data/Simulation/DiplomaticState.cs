// Stand-in for the game's data DiplomaticState.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum DiplomaticState
	{
		Neutral = 0,
		Peace = 1,
		Partnership = 2,
		Alliance = 3,
		Dispute = 4,
		Crisis = 5,
		Impasse = 6,
		Truce = 7,
		War = 8,
		NuclearWar = 9,
	}
}
