// Stand-in for the terrain renderer's world map: a map of a size whose tiles each hold a terrain type index, flat (every tile at elevation 0), and the number of empires it places; nothing renders.
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Terrain
{
	public class WorldMap : IWorldMapProvider, IWorldMapTerrainTypeProvider, IWorldMapEntitiesProvider, IWorldMapElevationProvider
	{
		private readonly int[] terrainTypeIndices;

		private readonly int empiresCount;

		private int revisionIndex;

		public WorldMap(int width, int height, int empiresCount, int[] terrainTypeIndices = null)
		{
			this.MapWidth = width;
			this.MapHeight = height;
			this.empiresCount = empiresCount;
			this.terrainTypeIndices = terrainTypeIndices ?? new int[width * height];
		}

		public bool Loaded => true;

		public int MapHeight { get; }

		public int MapWidth { get; }

		public int RevisionIndex => this.revisionIndex;

		public bool UseMapCycling { get; set; }

		public IWorldMapTerrainTypeProvider WorldMapTerrainTypeProvider => this;

		public IWorldMapEntitiesProvider WorldMapEntitiesProvider => this;

		public IWorldMapBiomeProvider WorldMapBiomeProvider => null;

		public IWorldMapDescriptorProvider WorldMapDescriptorProvider => null;

		public IWorldMapElevationProvider WorldMapElevationProvider => this;

		public IWorldMapFeedbackProvider WorldMapFeedbackProvider => null;

		public IWorldMapMountainProvider WorldMapMountainProvider => null;

		public IWorldMapPOIProvider WorldMapPOIProvider => null;

		public IWorldMapTerritoryProvider WorldMapTerritoryProvider => null;

		public IWorldMapRoadProvider WorldMapRoadProvider => null;

		public IWorldMapRiverProvider WorldMapRiverProvider => null;

		public IWorldMapVisibilityProvider WorldMapVisibilityProvider => null;

		public IWorldMapNaturalWonderProvider WorldMapNaturalWonderProvider => null;

		public IWorldMapMatchingSeedProvider WorldMapMatchingSeedProvider => null;

		public IWorldMapLandmarkProvider WorldMapLandmarkProvider => null;

		public bool DependenciesResolved()
		{
			return true;
		}

		public int GetElevation(OffsetCoords offsetCoords)
		{
			return 0;
		}

		public int GetTerrainTypeIndex(OffsetCoords offsetCoords)
		{
			return this.terrainTypeIndices[offsetCoords.Column + offsetCoords.Row * this.MapWidth];
		}

		public void SetTerrainTypeIndex(OffsetCoords offsetCoords, int terrainTypeIndex)
		{
			this.terrainTypeIndices[offsetCoords.Column + offsetCoords.Row * this.MapWidth] = terrainTypeIndex;
			this.revisionIndex++;
		}

		public string[] GetTerrainTypeNames()
		{
			return new string[0];
		}

		public bool IsLake(OffsetCoords offsetCoords)
		{
			return false;
		}

		public int GetMaxPlayablePlayerCount()
		{
			return this.empiresCount;
		}
	}
}
