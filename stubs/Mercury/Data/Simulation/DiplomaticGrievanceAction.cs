// Stand-in for the game's data DiplomaticGrievanceAction.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum DiplomaticGrievanceAction
	{
		None = 0,
		Generate = 1,
		Remove = 2,
		RenounceGrievance = 3,
		CreateDemand = 4,
		Renounce = 5,
	}
}
