// Stand-in for the game's data NarratorEntryType.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum NarratorEntryType
	{
		None = 0,
		FirstDeed = 1,
		NuclearStrike = 2,
		Threat = 3,
		Msg = 4,
		Success = 5,
		UnlockTechnologyBuildingsStart = 6,
		NaturalWonder = 7,
		Undefined = 8,
		City = 9,
		Revolution_Happening = 10,
		Technology = 11,
		ArtificialWonder = 12,
	}
}
