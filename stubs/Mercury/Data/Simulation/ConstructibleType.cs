// Stand-in for the game's data ConstructibleType.
namespace Cyrotor.Mercury.Data.Simulation
{
	[System.Flags]
	public enum ConstructibleType
	{
		None = 0,
		ArtificialWonder = 1 << 0,
		City = 1 << 1,
		Wonder = 1 << 2,
		Quarter = 1 << 3,
		MiningDistrict = 1 << 4,
		Constructible = 1 << 5,
	}
}
