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

		public bool DependenciesResolved()
		{
			return default;
		}

		public void DisplayAllFrontiers(bool arg0, float arg1)
		{
		}

		public void LoadIFN()
		{
		}

		public void SetFrontiersOpacity(Cyrotor.Mercury.Terrain.FrontiersRenderer.FrontiersLayer arg0, float arg1)
		{
		}
	}
}
