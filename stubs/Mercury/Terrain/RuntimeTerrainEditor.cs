// Stand-in for the game's terrain renderer RuntimeTerrainEditor.
namespace Cyrotor.Mercury.Terrain
{
	public class RuntimeTerrainEditor
	{
		public dynamic DebugLayerId;
		public bool Loaded;
		public dynamic TerrainDebuggingService;
		public dynamic WorldMapProvider;
		public bool enabled;

		public bool DependenciesResolved()
		{
			return default;
		}

		public void LoadIFN()
		{
		}

		public dynamic Settings;

		public void AddAndExecuteCommand(object arg0, bool arg1)
		{
		}
	}
}
