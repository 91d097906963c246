// Stand-in for the engine's AssetBundle.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		private static readonly List<AssetBundle> loaded = new List<AssetBundle>();

		private AssetBundle()
		{
		}

		public bool isStreamedSceneAssetBundle => false;

		/// <summary>
		/// The file is never read: a missing path still gives a bundle, where Unity returns null.
		/// </summary>
		public static AssetBundle LoadFromFile(string path)
		{
			AssetBundle bundle = new AssetBundle { name = System.IO.Path.GetFileName(path) };
			loaded.Add(bundle);
			return bundle;
		}

		public static AssetBundle LoadFromFile(string path, uint crc)
		{
			return LoadFromFile(path);
		}

		public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
		{
			return LoadFromFile(path);
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			return new AssetBundleCreateRequest(LoadFromFile(path));
		}

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			AssetBundle bundle = new AssetBundle();
			loaded.Add(bundle);
			return bundle;
		}

		public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles()
		{
			return loaded.ToArray();
		}

		public static void UnloadAllAssetBundles(bool unloadAllObjects)
		{
			loaded.Clear();
		}

		public bool Contains(string name) => false;
		public string[] GetAllAssetNames() => new string[0];
		public string[] GetAllScenePaths() => new string[0];
		/// <summary>
		/// Every name yields a placeholder; Unity returns null for names not in the bundle.
		/// </summary>
		public Object LoadAsset(string name) => Engine.CreatePlaceholder(typeof(GameObject), name);
		public Object LoadAsset(string name, Type type) => Engine.CreatePlaceholder(type, name);
		public T LoadAsset<T>(string name) where T : Object => (T)Engine.CreatePlaceholder(typeof(T), name);
		public AssetBundleRequest LoadAssetAsync(string name, Type type) => new AssetBundleRequest(this.LoadAsset(name, type));
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => new AssetBundleRequest(this.LoadAsset<T>(name));
		public Object[] LoadAllAssets() => new Object[0];
		public T[] LoadAllAssets<T>() where T : Object => new T[0];

		public void Unload(bool unloadAllLoadedObjects)
		{
			loaded.Remove(this);
		}
	}
}
