// Stand-in for the terrain renderer's WorldMapProviderHelper: conversions the world map providers share.
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.Terrain
{
	public static class WorldMapProviderHelper
	{
		public static int VisibilityStatusToInt(VisibilityStatus visibilityStatus)
		{
			switch (visibilityStatus)
			{
				case VisibilityStatus.Visible:
					return 255;
				case VisibilityStatus.Explored:
				case VisibilityStatus.NotVisible:
					return 128;
				default:
					return 0;
			}
		}

		public static int GetFreeRiverId(IWorldMapRiverProvider riverProvider)
		{
			return 0;
		}
	}
}
