// Stand-in for the game's data UnlockTypes.
namespace Cyrotor.Mercury.Data.Simulation
{
	[System.Flags]
	public enum UnlockTypes
	{
		None = 0,
		Constructible = 1 << 0,
		ExtraMaxCitySlotNotification = 1 << 1,
		PlacementBonus = 1 << 2,
	}
}
