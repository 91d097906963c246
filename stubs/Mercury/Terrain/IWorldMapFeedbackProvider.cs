// Stand-in for the game's terrain renderer IWorldMapFeedbackProvider.
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapFeedbackProvider
	{
		void AddDistrict(Cyrotor.Hexagon.OffsetCoords arg0, int arg1, int arg2, uint arg3, Cyrotor.Mercury.Terrain.DistrictTypes arg4);
		void GetDistrict(Cyrotor.Hexagon.OffsetCoords arg0, ref uint arg1, ref uint arg2, ref uint arg3);
		void RemoveDistrict(Cyrotor.Hexagon.OffsetCoords arg0, Cyrotor.Mercury.Terrain.DistrictTypes arg1);
		void SetBattleIndex(Cyrotor.Hexagon.OffsetCoords arg0, ulong arg1, bool arg2);
		void SetBattlePreviewed(Cyrotor.Hexagon.OffsetCoords arg0, bool arg1);
		void SetBattleSelected(Cyrotor.Hexagon.OffsetCoords arg0, bool arg1);
		void SetDeploymentArea(Cyrotor.Hexagon.OffsetCoords arg0, bool arg1, uint arg2);
		void SetGroundMaterialDefinition(Cyrotor.Hexagon.OffsetCoords arg0, int arg1);
		void SetHatchingInfo(Cyrotor.Hexagon.OffsetCoords arg0, ref Cyrotor.Mercury.Terrain.HatchingInfo arg1, float arg2, float arg3);
		void SetHexagonSculptingDefinition(Cyrotor.Hexagon.OffsetCoords arg0, int arg1);
		void SetMoveArea(Cyrotor.Hexagon.OffsetCoords arg0, bool arg1);
		void SetTint(Cyrotor.Hexagon.OffsetCoords arg0, UnityEngine.Color arg1, float arg2, float arg3);
		void ShowBattles(bool arg0);

		void ClearTints(float time, float fadeDuration);

		bool Loaded { get; set; }
	}
}
