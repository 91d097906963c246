// Stand-in for the engine's Resources.
using System;

namespace UnityEngine
{
	public sealed class Resources
	{
		/// <summary>
		/// Any path yields an Engine placeholder, never the null that Unity returns for a missing
		/// asset.
		/// </summary>
		public static Object Load(string path)
		{
			return Engine.CreatePlaceholder(typeof(GameObject), path);
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			return Engine.CreatePlaceholder(systemTypeInstance, path);
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Engine.CreatePlaceholder(typeof(T), path);
		}

		public static ResourceRequest LoadAsync(string path)
		{
			return new ResourceRequest(Load(path));
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			return new ResourceRequest(Load(path, type));
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return new ResourceRequest(Load<T>(path));
		}

		/// <summary>
		/// Always empty, unlike Unity, which returns the assets found under the path.
		/// </summary>
		public static Object[] LoadAll(string path)
		{
			return new Object[0];
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			return new Object[0];
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			return new T[0];
		}

		public static T GetBuiltinResource<T>(string path) where T : Object
		{
			return Load<T>(path);
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return Engine.FindObjectsOfType<T>(true);
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Engine.FindObjects(type, true).ToArray();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal ResourceRequest(Object asset)
		{
			this.asset = asset;
		}

		public Object asset { get; }
	}
}
