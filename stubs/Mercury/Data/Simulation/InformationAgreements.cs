// Stand-in for the game's data levels of the Information agreements.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum InformationAgreements
	{
	}
}
