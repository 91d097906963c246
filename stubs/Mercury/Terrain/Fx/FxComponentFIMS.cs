// Stand-in for the game's terrain renderer FxComponentFIMS.
namespace Cyrotor.Mercury.Terrain.Fx
{
	public class FxComponentFIMS
	{
		public enum FIMSIContent
		{
			None = 0,
		}

		public struct DistrictPlacementContent
		{
		}
	}
}
