// Stand-in for the game AI's data about a tile.
namespace Cyrotor.Mercury.Interop.AI.Data
{
	public struct Tile
	{
		public struct AdjacentTile
		{
			public int TileIndex;
			public bool IsExploitable;
		}

		public WorldPosition WorldPosition;
		public TerrainMovementType MovementType;
		public AdjacentTile[] AdjacentTiles;
		public int AdjacentExploitableTilesCount;
		public Fims AdjacentExploitableTilesFims;
		public int BorderCount;
		public int BorderDistance;
		public bool IsChokePoint;
		public int ShallowWaterZoneId;
		public int ShallowWaterZoneDistance;
		public int OceanWaterZoneId;

		public int DistrictIndexInSettlement;
	}
}
