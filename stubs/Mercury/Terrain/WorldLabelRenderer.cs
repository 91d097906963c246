// Stand-in for the game's terrain renderer WorldLabelRenderer.
namespace Cyrotor.Mercury.Terrain
{
	public class WorldLabelRenderer
	{
		public enum MaterialType
		{
			None = 0,
			DebugTerritoryAxis = 1,
		}
	}
}
