// Stand-in for the game's data WorkplaceTypes.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum WorkplaceTypes
	{
		None = 0,
		Count = 1,
		Food = 2,
		Production = 3,
		Money = 4,
		Science = 5,
		Industry = 6,
		NotWorkplace = 7,
	}
}
