// Stand-in for the game's data HexMapFeedbackProvider.
namespace Cyrotor.Mercury.Data.World
{
	public class HexMapFeedbackProvider : Cyrotor.Mercury.Terrain.IWorldMapFeedbackProvider, Cyrotor.Mercury.Terrain.IWorldMapRoadProvider
	{
		public void AddDataToMaterialPropertyBlock(UnityEngine.MaterialPropertyBlock materialPropertyBlock)
		{
		}

		public void AddDataToComputeShaderMaterial(ref Cyrotor.Graphics.ComputeShaderMaterial arg0)
		{
		}

		public bool DependenciesResolved()
		{
			return true;
		}

		public void Load(object arg0, object arg1)
		{
			this.Loaded = true;
		}

		public void OnPreCullEvent(object arg0)
		{
		}

		public void SetRoadData(Cyrotor.Hexagon.OffsetCoords arg0, object arg1)
		{
		}

		public void Unload()
		{
			this.Loaded = false;
		}

		public bool Loaded { get; set; }

		public void AddDistrict(Cyrotor.Hexagon.OffsetCoords arg0, int arg1, int arg2, uint arg3, Cyrotor.Mercury.Terrain.DistrictTypes arg4)
		{
		}

		public void GetDistrict(Cyrotor.Hexagon.OffsetCoords arg0, ref uint arg1, ref uint arg2, ref uint arg3)
		{
		}

		public void RemoveDistrict(Cyrotor.Hexagon.OffsetCoords arg0, Cyrotor.Mercury.Terrain.DistrictTypes arg1)
		{
		}

		public void SetBattleIndex(Cyrotor.Hexagon.OffsetCoords arg0, ulong arg1, bool arg2)
		{
		}

		public void SetBattlePreviewed(Cyrotor.Hexagon.OffsetCoords arg0, bool arg1)
		{
		}

		public void SetBattleSelected(Cyrotor.Hexagon.OffsetCoords arg0, bool arg1)
		{
		}

		public void SetDeploymentArea(Cyrotor.Hexagon.OffsetCoords arg0, bool arg1, uint arg2)
		{
		}

		public void SetGroundMaterialDefinition(Cyrotor.Hexagon.OffsetCoords arg0, int arg1)
		{
		}

		public void SetHatchingInfo(Cyrotor.Hexagon.OffsetCoords arg0, ref Cyrotor.Mercury.Terrain.HatchingInfo arg1, float arg2, float arg3)
		{
		}

		public void SetHexagonSculptingDefinition(Cyrotor.Hexagon.OffsetCoords arg0, int arg1)
		{
		}

		public void SetMoveArea(Cyrotor.Hexagon.OffsetCoords arg0, bool arg1)
		{
		}

		public void SetTint(Cyrotor.Hexagon.OffsetCoords arg0, UnityEngine.Color arg1, float arg2, float arg3)
		{
		}

		public void ShowBattles(bool arg0)
		{
		}

		public void ClearTints(float time, float fadeDuration)
		{
		}
	}
}
