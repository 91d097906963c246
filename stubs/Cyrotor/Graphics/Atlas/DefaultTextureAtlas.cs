// Stand-in for the graphics layer's texture atlas asset: its elements, named by their short paths, sit side by side in one row of its (blank) texture.
namespace Cyrotor.Graphics.Atlas
{
	public class DefaultTextureAtlas : UnityEngine.ScriptableObject
	{
		public string[] ShortPaths = new string[0];

		public int ShortPathToIndex(string shortPath)
		{
			return System.Array.IndexOf(this.ShortPaths, shortPath);
		}

		public UnityEngine.Vector4 GetElementData(int index)
		{
			return new UnityEngine.Vector4((float)index / this.ShortPaths.Length, 0f, (float)(index + 1) / this.ShortPaths.Length, 1f);
		}
	}
}
