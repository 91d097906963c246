// Stand-in for the game's terrain renderer FrontiersRenderer.
namespace Cyrotor.Mercury.Terrain
{
	public class FrontiersRenderer
	{
		public enum FrontiersLayer
		{
			None = 0,
			InnerCore = 1,
		}
	}
}
