// Stand-in for the game's terrain renderer FrontiersRenderer.
namespace Cyrotor.Mercury.Terrain
{
	public class FrontiersRenderer : Cyrotor.Graphics.LoadableBehaviour
	{
		public enum FrontiersLayer
		{
			None = 0,
			InnerCore = 1,
		}

		public void DisplayAllFrontiers(bool arg0, float arg1)
		{
		}

		public void SetFrontiersOpacity(Cyrotor.Mercury.Terrain.FrontiersRenderer.FrontiersLayer arg0, float arg1)
		{
		}
	}
}
