// Stand-in for the game's data UIMinorFactionActionType.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum UIMinorFactionActionType
	{
		None = 0,
		Unset = 1,
		FreePatron = 2,
		Praise = 3,
		Patron = 4,
		Bribe = 5,
		Assimilate = 6,
	}
}
