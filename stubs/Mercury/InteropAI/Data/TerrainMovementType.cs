// Stand-in for the game AI's kinds of movement a tile allows.
namespace Cyrotor.Mercury.Interop.AI.Data
{
	public enum TerrainMovementType
	{
		Ground = 0,
		ShallowWater = 1,
		DeepWater = 2,
		NotPassable = 3,
	}
}
