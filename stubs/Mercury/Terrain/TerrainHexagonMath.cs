// Stand-in for the game's terrain renderer TerrainHexagonMath.
namespace Cyrotor.Mercury.Terrain
{
	public class TerrainHexagonMath
	{
		public static dynamic MaxElevationStep;
		public static float OceanElevation;
		public static dynamic ShoreElevationStep;
		public static float TerrainUniformScale;

		public static dynamic AxialHexToPlanePosition(Cyrotor.Hexagon.AxialCoords arg0)
		{
			return default;
		}

		public static float HexElevationStepToTerrainElevation(int arg0)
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

		public static UnityEngine.Vector3 RemoveCyclicity(int arg0, UnityEngine.Vector3 arg1)
		{
			return default;
		}
	}
}
