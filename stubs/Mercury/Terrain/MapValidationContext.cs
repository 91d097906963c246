// Stand-in for the game's terrain renderer MapValidationContext.
namespace Cyrotor.Mercury.Terrain
{
	public struct MapValidationContext
	{
		public dynamic DebugLayerId;
		public Cyrotor.Mercury.Terrain.RuntimeTerrainEditor Editor;
		public dynamic MapValidationReports;
		public dynamic TerrainDebuggingService;
		public Cyrotor.Mercury.Terrain.IWorldMapProvider WorldMapProvider;
	}
}
