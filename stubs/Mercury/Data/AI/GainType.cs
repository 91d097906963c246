// Stand-in for the game's data GainType.
namespace Cyrotor.Mercury.Data.AI
{
	public enum GainType
	{
		None = 0,
		Military = 1,
		Economy = 2,
		Politric = 3,
		Happiness = 4,
	}
}
