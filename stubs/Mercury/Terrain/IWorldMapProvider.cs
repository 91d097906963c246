// Stand-in for the game's terrain renderer IWorldMapProvider.
using Cyrotor.Mercury.Data.World;
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapProvider
	{
		bool DependenciesResolved();

		bool Loaded { get; }
		int MapHeight { get; }
		int MapWidth { get; }
		int RevisionIndex { get; }
		bool UseMapCycling { get; set; }
		IWorldMapBiomeProvider WorldMapBiomeProvider { get; }
		IWorldMapDescriptorProvider WorldMapDescriptorProvider { get; }
		IWorldMapElevationProvider WorldMapElevationProvider { get; }
		IWorldMapFeedbackProvider WorldMapFeedbackProvider { get; }
		IWorldMapMountainProvider WorldMapMountainProvider { get; }
		IWorldMapPOIProvider WorldMapPOIProvider { get; }
		IWorldMapTerrainTypeProvider WorldMapTerrainTypeProvider { get; }
		IWorldMapTerritoryProvider WorldMapTerritoryProvider { get; }

		IWorldMapEntitiesProvider WorldMapEntitiesProvider { get; }
		IWorldMapRoadProvider WorldMapRoadProvider { get; }
		IWorldMapRiverProvider WorldMapRiverProvider { get; }
		IWorldMapVisibilityProvider WorldMapVisibilityProvider { get; }
		IWorldMapNaturalWonderProvider WorldMapNaturalWonderProvider { get; }
		IWorldMapMatchingSeedProvider WorldMapMatchingSeedProvider { get; }
		IWorldMapLandmarkProvider WorldMapLandmarkProvider { get; }
	}
}
