// Stand-in for the framework's asset database: the assets shipped as data (Assets/<guid>.json beside the game) load by their GUID, other engine assets come back as blank placeholders, asset bundles are never mounted.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cyrotor.Framework.Asset
{
	public static class AssetDatabase
	{
		private static readonly Dictionary<Guid, UnityEngine.Object> dataAssets = new Dictionary<Guid, UnityEngine.Object>();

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
				if (AssetDatabase.LoadDataAsset(guid) is T dataAsset)
				{
					return dataAsset;
				}
				object asset = UnityEngine.Resources.Load(guid.ToString(), typeof(T));
				if (asset is T typed)
				{
					return typed;
				}
			}
			return defaultValue;
		}

		private static UnityEngine.Object LoadDataAsset(Guid guid)
		{
			if (AssetDatabase.dataAssets.TryGetValue(guid, out UnityEngine.Object loaded))
			{
				return loaded;
			}
			string path = System.IO.Path.Combine(Application.GameDirectory, "Assets", guid + ".json");
			if (!System.IO.File.Exists(path))
			{
				return null;
			}
			JObject data = JObject.Parse(System.IO.File.ReadAllText(path));
			string typeName = (string)data["$type"];
			Type type = null;
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = type ?? assembly.GetType(typeName);
			}
			if (type == null)
			{
				throw new JsonSerializationException("Unknown asset type '" + typeName + "' in '" + path + "'.");
			}
			UnityEngine.Object asset = UnityEngine.ScriptableObject.CreateInstance(type);
			asset.name = (string)data["name"] ?? guid.ToString();
			data.Remove("$type");
			data.Remove("name");
			AssetDatabase.dataAssets[guid] = asset;
			var serializer = JsonSerializer.Create(new JsonSerializerSettings
			{
				MissingMemberHandling = MissingMemberHandling.Error,
				ContractResolver = new SerializedObjectResolver(),
				Converters = { new Newtonsoft.Json.Converters.StringEnumConverter(), new AssetReferenceConverter(), new Runtime.Datatables.GuidConverter() }
			});
			serializer.Populate(data.CreateReader(), asset);
			return asset;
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

	internal class SerializedObjectResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
	{
		protected override Newtonsoft.Json.Serialization.JsonObjectContract CreateObjectContract(Type objectType)
		{
			Newtonsoft.Json.Serialization.JsonObjectContract contract = base.CreateObjectContract(objectType);
			if (contract.DefaultCreator == null && !objectType.IsAbstract)
			{
				contract.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
			}
			return contract;
		}
	}

	internal class AssetReferenceConverter : JsonConverter
	{
		public override bool CanWrite
		{
			get
			{
				return false;
			}
		}

		public override bool CanConvert(Type objectType)
		{
			return typeof(UnityEngine.Object).IsAssignableFrom(objectType);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
			{
				return null;
			}
			UnityEngine.Object asset = AssetDatabase.TryLoadAsset<UnityEngine.Object>(new Guid((string)reader.Value));
			if (!objectType.IsInstanceOfType(asset))
			{
				throw new JsonSerializationException("No " + objectType.Name + " asset '" + reader.Value + "'.");
			}
			return asset;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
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
