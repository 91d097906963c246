// Stand-in for the game's data levels of the Military agreements.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum MilitaryAgreements
	{
	}
}
