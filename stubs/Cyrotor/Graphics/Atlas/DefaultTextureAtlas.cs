// Stand-in for the graphics layer's texture atlas asset; no texture is packed here, so no element is found.
namespace Cyrotor.Graphics.Atlas
{
	public class DefaultTextureAtlas : UnityEngine.ScriptableObject
	{
		public int ShortPathToIndex(string shortPath)
		{
			return -1;
		}

		public UnityEngine.Vector4 GetElementData(int index)
		{
			return default(UnityEngine.Vector4);
		}
	}
}
