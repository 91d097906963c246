// Stand-in for the game's data GameplayOrientation.
namespace Cyrotor.Mercury.Data.Simulation
{
	[System.Flags]
	public enum GameplayOrientation
	{
		None = 0,
		Farmer = 1 << 0,
		Diplomacy = 1 << 1,
		Domination = 1 << 2,
		Monument = 1 << 3,
		Money = 1 << 4,
		Power = 1 << 5,
		Science = 1 << 6,
		Culture = 1 << 7,
		NEUTRAL = 1 << 8,
		Trade = 1 << 9,
		Undefined = 1 << 10,
		Neolithic = 1 << 11,
		Expansionist = 1 << 12,
		Warmonger = 1 << 13,
		Scientist = 1 << 14,
		Builder = 1 << 15,
		Cultural = 1 << 16,
		Merchant = 1 << 17,
		Stability = 1 << 18,
		Count = 1 << 19,
	}
}
