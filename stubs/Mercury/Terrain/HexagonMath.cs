// Stand-in for the game's terrain renderer HexagonMath.
namespace Cyrotor.Mercury.Terrain
{
	public class HexagonMath
	{
		public enum WorldHexagon
		{
			None = 0,
			Points = 1,
		}

		public static dynamic ColAxis;

		public static dynamic GetCornerPosition(Cyrotor.Hexagon.Corner arg0)
		{
			return default;
		}

		public static UnityEngine.Vector2 OffsetHexToPlanePosition(Cyrotor.Hexagon.OffsetCoords arg0)
		{
			return default;
		}

		public static Cyrotor.Hexagon.OffsetCoords PlanePositionToOffsetHex(UnityEngine.Vector2 arg0)
		{
			return default;
		}
	}
}
