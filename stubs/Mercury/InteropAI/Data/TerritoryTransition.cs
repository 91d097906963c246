// Stand-in for the game AI's kinds of border between two territories.
namespace Cyrotor.Mercury.Interop.AI.Data
{
	public enum TerritoryTransition
	{
		None = 0,
		Soil = 1,
		Sand = 2,
		ShallowWater = 3,
		DeepWater = 4,
		LavaLand = 5,
		Snow = 6,
		Blizzard = 7,
	}
}
