// Stand-in for the framework's asset database: engine assets come back as blank placeholders, asset bundles are never mounted.
using System;
using System.Collections.Generic;

namespace Cyrotor.Framework.Asset
{
	public static class AssetDatabase
	{
		public static int ContentRevision { get; private set; }

		public static T LoadAsset<T>(Guid guid)
		{
			return AssetDatabase.TryLoadAsset<T>(guid, default(T));
		}

		public static T LoadAsset<T>(Guid guid, uint priority)
		{
			return AssetDatabase.LoadAsset<T>(guid);
		}

		public static T TryLoadAsset<T>(Guid guid, T defaultValue)
		{
			if (guid.IsNull)
			{
				return defaultValue;
			}
			if (typeof(UnityEngine.Object).IsAssignableFrom(typeof(T)))
			{
				object asset = UnityEngine.Resources.Load(guid.ToString(), typeof(T));
				if (asset is T typed)
				{
					return typed;
				}
			}
			return defaultValue;
		}

		public static T TryLoadAsset<T>(Guid guid)
		{
			return AssetDatabase.TryLoadAsset<T>(guid, default(T));
		}

		public static T TryLoadAsset<T>(Guid guid, T defaultValue, uint priority)
		{
			return AssetDatabase.TryLoadAsset<T>(guid, defaultValue);
		}

		public static T TryLoadAsset<T>(Guid guid, uint priority, T defaultValue)
		{
			return AssetDatabase.TryLoadAsset<T>(guid, defaultValue);
		}

		public static AssetLoadRequest<T> LoadAssetAsync<T>(Guid guid)
		{
			return new AssetLoadRequest<T>(AssetDatabase.TryLoadAsset<T>(guid, default(T)));
		}

		public static bool TryMountAssetBundle(string name, string path, uint priority, AssetBundle.Options options)
		{
			return false;
		}

		public static bool IsMounted(string name)
		{
			return false;
		}

		public static string GetAssetPathFromGuid(Guid guid)
		{
			return guid.IsNull ? string.Empty : guid.ToString();
		}

		public static void UnmountAssetBundle(string name)
		{
		}

		public static bool TryGetAssetBundleFromPath(string path, out AssetBundle assetBundle)
		{
			assetBundle = null;
			return false;
		}

		public static bool TryGetAssetBundleFromPath(string path, out UnityEngine.AssetBundle assetBundle)
		{
			AssetBundle mounted;
			bool found = AssetDatabase.TryGetAssetBundleFromPath(path, out mounted);
			assetBundle = found ? mounted.UnityObject : null;
			return found;
		}

		public static void LoadAllAssetsFromAssetBundleManifest<T>(AssetBundleManifest assetBundleManifest, ref List<T> assets)
		{
			if (assets == null)
			{
				assets = new List<T>();
			}
		}

		public static void Touch()
		{
			AssetDatabase.ContentRevision++;
		}
	}

	public interface ILoadAssetRequest
	{
		object Asset { get; }

		bool IsDone { get; }
	}

	public class AssetLoadRequest<T> : ILoadAssetRequest
	{
		public AssetLoadRequest(T asset)
		{
			this.Asset = asset;
		}

		public T Asset { get; }

		object ILoadAssetRequest.Asset
		{
			get
			{
				return this.Asset;
			}
		}

		public bool IsDone
		{
			get
			{
				return true;
			}
		}

		public System.Collections.IEnumerator DoWaitForCompletion()
		{
			yield break;
		}
	}

	[Serializable]
	public class AssetBundleManifest
	{
		public string AssetBundleName;
	}

	public class AssetBundle
	{
		[Flags]
		public enum Options
		{
			None = 0,
			Preload = 1
		}

		public string Name { get; set; }

		public string Path { get; set; }

		public UnityEngine.AssetBundle UnityObject { get; set; }
	}
}
