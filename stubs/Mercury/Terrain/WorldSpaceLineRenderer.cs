// Stand-in for the game's terrain renderer WorldSpaceLineRenderer.
namespace Cyrotor.Mercury.Terrain
{
	public class WorldSpaceLineRenderer
	{
		public struct Style
		{
		}
	}
}
