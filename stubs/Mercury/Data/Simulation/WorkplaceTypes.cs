// Stand-in for the game's data WorkplaceTypes.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum WorkplaceTypes
	{
		Food = 0,
		Industry = 1,
		Money = 2,
		Science = 3,
		None = 4,
		Count = 5,
		NotWorkplace = 6,
	}
}
