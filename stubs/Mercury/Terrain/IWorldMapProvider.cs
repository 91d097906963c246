// Stand-in for the game's terrain renderer IWorldMapProvider.
namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapProvider
	{
		bool DependenciesResolved();

		bool Loaded { get; set; }
		int MapHeight { get; set; }
		int MapWidth { get; set; }
		int RevisionIndex { get; set; }
		bool UseMapCycling { get; set; }
		dynamic WorldMapBiomeProvider { get; set; }
		dynamic WorldMapDescriptorProvider { get; set; }
		dynamic WorldMapElevationProvider { get; set; }
		Cyrotor.Mercury.Terrain.IWorldMapFeedbackProvider WorldMapFeedbackProvider { get; set; }
		dynamic WorldMapMountainProvider { get; set; }
		dynamic WorldMapPOIProvider { get; set; }
		Cyrotor.Mercury.Terrain.IWorldMapTerrainTypeProvider WorldMapTerrainTypeProvider { get; set; }
		dynamic WorldMapTerritoryProvider { get; set; }

		dynamic WorldMapEntitiesProvider { get; set; }
	}
}
