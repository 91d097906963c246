// Stand-in for the terrain renderer's hexagon math on the plane (hexagons of unit width, odd rows shifted east).
using Cyrotor.Hexagon;
using UnityEngine;

namespace Cyrotor.Mercury.Terrain
{
	public static class HexagonMath
	{
		public static class WorldHexagon
		{
			public static readonly Vector2[] Points = HexagonMath.BuildCorners();
		}

		public static readonly Vector2 ColAxis = new Vector2(1f, 0f);

		public static readonly Vector2 RowAxis = new Vector2(0.5f, 0.8660254f);

		public static Vector2 GetCornerPosition(Corner corner)
		{
			return WorldHexagon.Points[(int)corner];
		}

		public static Vector2 OffsetHexToPlanePosition(OffsetCoords offsetCoords)
		{
			float x = offsetCoords.Column + ((offsetCoords.Row & 1) != 0 ? 0.5f : 0f);
			return new Vector2(x, offsetCoords.Row * HexagonMath.RowAxis.y);
		}

		public static Vector2 AxialHexToPlanePosition(AxialCoords axialCoords)
		{
			return (HexagonMath.ColAxis * axialCoords.Q) + (HexagonMath.RowAxis * axialCoords.R);
		}

		public static OffsetCoords PlanePositionToOffsetHex(Vector2 position)
		{
			int row = Mathf.RoundToInt(position.y / HexagonMath.RowAxis.y);
			int column = Mathf.RoundToInt(position.x - ((row & 1) != 0 ? 0.5f : 0f));
			return new OffsetCoords(column, row);
		}

		private static Vector2[] BuildCorners()
		{
			float radius = 0.57735026f;
			Vector2[] corners = new Vector2[6];
			for (int index = 0; index < 6; index++)
			{
				float angle = (30f - (60f * index)) * Mathf.Deg2Rad;
				corners[index] = new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
			}
			return corners;
		}
	}
}
