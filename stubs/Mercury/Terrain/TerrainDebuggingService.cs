// Stand-in for the game's terrain renderer TerrainDebuggingService.
namespace Cyrotor.Mercury.Terrain
{
	public class TerrainDebuggingService
	{
		public enum HexagonDebugData
		{
			None = 0,
			DefaultValue = 1,
		}

		public bool Loaded;

		public int BindDebugLayer(string arg0)
		{
			return default;
		}

		public void ClearHexagon(int arg0, int arg1)
		{
		}

		public void ClearHexagons(int arg0, object arg1, object arg2)
		{
		}

		public void DisplayDebugLayer(int arg0)
		{
		}

		public void SetHexagonBorderColor(int arg0, Cyrotor.Hexagon.OffsetCoords arg1, UnityEngine.Color arg2)
		{
		}

		public void SetHexagonBorderWidth(int arg0, Cyrotor.Hexagon.OffsetCoords arg1, float arg2)
		{
		}

		public void SetHexagonColor(int arg0, Cyrotor.Hexagon.OffsetCoords arg1, UnityEngine.Color arg2)
		{
		}

		public void SetHexagonFloatValues(int arg0, Cyrotor.Hexagon.OffsetCoords arg1, float arg2, float arg3)
		{
		}

		public void SetHexagonHatchingColor(int arg0, Cyrotor.Hexagon.OffsetCoords arg1, UnityEngine.Color arg2)
		{
		}

		public void SetHexagonHatchingOrientation(int arg0, Cyrotor.Hexagon.OffsetCoords arg1, int arg2)
		{
		}

		public void SetHexagonHatchingPattern(int arg0, Cyrotor.Hexagon.OffsetCoords arg1, int arg2)
		{
		}

		public void SetHexagonHatchingScale(int arg0, Cyrotor.Hexagon.OffsetCoords arg1, float arg2)
		{
		}

		public void SetHexagonHatchingWidth(int arg0, Cyrotor.Hexagon.OffsetCoords arg1, float arg2)
		{
		}

		public void SetHexagonIntValues(int arg0, object arg1, int arg2, int arg3)
		{
		}

		public void SetHexagonOuterBorderColor(int arg0, Cyrotor.Hexagon.OffsetCoords arg1, UnityEngine.Color arg2)
		{
		}

		public void SetHexagonOuterBorderWidth(int arg0, Cyrotor.Hexagon.OffsetCoords arg1, float arg2)
		{
		}

		public void SetHexagonZoneId(int arg0, Cyrotor.Hexagon.OffsetCoords arg1, int arg2)
		{
		}

		public void SetHexagonsColor(int arg0, Cyrotor.Hexagon.OffsetCoords[] arg1, UnityEngine.Color arg2)
		{
		}

		public void SetHexagonsDebugData(int arg0, object arg1, object arg2, object arg3)
		{
		}

		public void UnbindDebugLayer(int arg0)
		{
		}
	}
}
