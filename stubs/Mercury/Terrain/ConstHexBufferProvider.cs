// Stand-in for the game's terrain renderer ConstHexBufferProvider.
namespace Cyrotor.Mercury.Terrain
{
	public class ConstHexBufferProvider
	{
		public enum ShaderStrings
		{
			None = 0,
			UseProceduralHexagonSculptingChains = 1,
		}

		public int ConstHexBufferWidth;
		public dynamic VisibilityBuffer;
		public static bool UseMapCycling;

		public void AddDataToMaterialPropertyBlock(UnityEngine.MaterialPropertyBlock arg0)
		{
		}

		public void ApplyVisibilityBuffer()
		{
		}

		public bool DependenciesResolved()
		{
			return default;
		}

		public static void AddDataToComputeShaderMaterial(ref Cyrotor.Graphics.ComputeShaderMaterial arg0)
		{
		}

		public static void Load()
		{
		}

		public static void OnPreCullEvent(UnityEngine.Camera arg0)
		{
		}

		public static bool ResolveDependencies()
		{
			return default;
		}

		public static void SynchronizeMapData()
		{
		}

		public static void Unload()
		{
		}
	}
}
