// Stand-in for the game's terrain renderer FogOfWarRenderer.
namespace Cyrotor.Mercury.Terrain
{
	public class FogOfWarRenderer
	{
		public float RevealDurationFactor;

		public void AddDataToMaterialPropertyBlock(UnityEngine.MaterialPropertyBlock arg0)
		{
		}

		public bool DependenciesResolved()
		{
			return default;
		}
	}
}
