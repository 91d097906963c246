// Stand-in for the game's data ArmyMissionTypes.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum ArmyMissionTypes
	{
		None = 0,
		MoveToTerritory = 1,
		DefendTerritory = 2,
		OccupyPOI = 3,
		DefendPOI = 4,
		ProtectIntegratedCamp = 5,
		PillageTerritory = 6,
		PillageTradeRoute = 7,
		LiberateCity = 8,
		RegionalConquerTerritory = 9,
		RegionalConquerEntity = 10,
		RegionalConquerArmada = 11,
	}
}
