// Stand-in for the terrain renderer's hexagon math in world units (the plane math of HexagonMath, scaled, with elevation steps).
using Cyrotor.Hexagon;
using UnityEngine;

namespace Cyrotor.Mercury.Terrain
{
	public static class TerrainHexagonMath
	{
		public const int MaxElevationStep = 15;

		public const int ShoreElevationStep = 1;

		public const float ElevationStepHeight = 0.25f;

		public static float TerrainUniformScale = 1f;

		public static float OceanElevation = 0f;

		public static Vector2 AxialHexToPlanePosition(AxialCoords axialCoords)
		{
			return HexagonMath.AxialHexToPlanePosition(axialCoords) * TerrainHexagonMath.TerrainUniformScale;
		}

		public static Vector2 OffsetHexToPlanePosition(OffsetCoords offsetCoords)
		{
			return HexagonMath.OffsetHexToPlanePosition(offsetCoords) * TerrainHexagonMath.TerrainUniformScale;
		}

		public static OffsetCoords PlanePositionToOffsetHex(Vector2 position)
		{
			return HexagonMath.PlanePositionToOffsetHex(position / TerrainHexagonMath.TerrainUniformScale);
		}

		public static float HexElevationStepToTerrainElevation(int elevationStep)
		{
			return TerrainHexagonMath.OceanElevation + (elevationStep * TerrainHexagonMath.ElevationStepHeight * TerrainHexagonMath.TerrainUniformScale);
		}

		public static Vector3 RemoveCyclicity(int worldColumnCount, Vector3 position)
		{
			float worldWidth = worldColumnCount * HexagonMath.ColAxis.x * TerrainHexagonMath.TerrainUniformScale;
			if (worldWidth <= 0f)
			{
				return position;
			}
			position.x = Mathf.Repeat(position.x, worldWidth);
			return position;
		}
	}
}
