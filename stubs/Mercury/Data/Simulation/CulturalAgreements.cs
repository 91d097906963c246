// Stand-in for the game's data levels of the Cultural agreements.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum CulturalAgreements
	{
	}
}
