// Stand-in for the terrain editor's context of a map validation pass.
using System.Collections.Generic;

namespace Cyrotor.Mercury.Terrain
{
	public struct MapValidationContext
	{
		public int DebugLayerId;
		public RuntimeTerrainEditor Editor;
		public List<MapValidationReport> MapValidationReports;
		public TerrainDebuggingService TerrainDebuggingService;
		public IWorldMapProvider WorldMapProvider;
	}
}
