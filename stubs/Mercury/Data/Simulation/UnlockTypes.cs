// Stand-in for the game's data UnlockTypes.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum UnlockTypes
	{
		Action = 0,
		Constructible = 1,
		ExtraMaxCitySlotNotification = 2,
		Resource = 3,
		CostModifier = 4,
		FameGain = 5,
		PlacementBonus = 6,
		CivicsPoint = 7,
		StartingPackage = 8,
	}
}
