// Stand-in for the graphics layer's asset that swaps a material's shader; there are no shaders here, the material is copied as is.
namespace Cyrotor.Graphics.Extensions
{
	public class ShaderReplacementAsset : UnityEngine.ScriptableObject
	{
		public UnityEngine.Material CreateInstance(UnityEngine.Material material)
		{
			return material;
		}
	}
}
