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

		public bool Loaded;
		public static int EncodedFIMSITypeOffset1;
		public static int EncodedFIMSITypeOffset2;
		public static int EncodedFIMSIValueDelta;
		public static int EncodedFIMSIValueOffset1;
		public static int EncodedFIMSIValueOffset2;
		public static int MaxEncodedFimsValue;

		public bool DependenciesResolved()
		{
			return default;
		}

		public void SetDistrictPlacementContent(Cyrotor.Mercury.Terrain.Fx.FxComponentFIMS.DistrictPlacementContent[] arg0)
		{
		}

		public void SetOpacity(float arg0, float arg1)
		{
		}

		public void SetTileEncodedContent(Cyrotor.Mercury.Terrain.Fx.FxComponentFIMS.FIMSIContent[] arg0)
		{
		}
	}
}
