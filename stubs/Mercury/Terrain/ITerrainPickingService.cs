// Stand-in for the game's terrain renderer ITerrainPickingService.
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Terrain
{
	public interface ITerrainPickingService
	{
		bool GetTheoreticalElevation(UnityEngine.Vector2 arg0, out float arg1);
		bool RayToTerrainPosition(UnityEngine.Vector3 arg0, UnityEngine.Vector3 arg1, float arg2, ref UnityEngine.Vector3 arg3);
		bool ScreenPositionToHexagonOffsetCoords(UnityEngine.Vector2 arg0, ref Cyrotor.Hexagon.OffsetCoords arg1);
	}
}
