// Stand-in for the game's data levels of the Economical agreements.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum EconomicalAgreements
	{
	}
}
