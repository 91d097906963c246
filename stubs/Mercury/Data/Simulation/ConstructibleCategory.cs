// Stand-in for the game's data ConstructibleCategory.
namespace Cyrotor.Mercury.Data.Simulation
{
	[System.Flags]
	public enum ConstructibleCategory
	{
		None = 0,
		Undefined = 1 << 0,
		Food = 1 << 1,
		Industry = 1 << 2,
		Money = 1 << 3,
		Science = 1 << 4,
		Military = 1 << 5,
		Defense = 1 << 6,
		Unit = 1 << 7,
		Spy = 1 << 8,
		EspionageAction = 1 << 9,
	}
}
