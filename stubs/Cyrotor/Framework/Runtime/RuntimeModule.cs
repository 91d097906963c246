// Stand-in for the framework's runtime module description.
using UnityEngine;

namespace Cyrotor.Framework.Runtime
{
	public enum RuntimeModuleType
	{
		Standalone,
		Extension,
		Conversion,
		Mod,
		Elements,
		Overlay
	}

	public class RuntimeModule : ScriptableObject
	{
		public RuntimeModuleType RuntimeModuleType;

		public string Author;

		public string Description;

		public string Homepage;

		public string Version;

		public string GUID;

		public string Tags;

		public Sprite LoadingScreenBackground;

		public Cyrotor.Framework.Asset.AssetReference<Texture2D> UIThumbnail;
	}

	public class RuntimeModuleInfo
	{
		public StaticString Name { get; private set; }

		public RuntimeModule RuntimeModule { get; private set; }

		public System.IO.FileInfo File { get; set; }

		public uint CRC32 { get; set; }

		public static RuntimeModuleInfo CreateInstance(RuntimeModule runtimeModule)
		{
			return new RuntimeModuleInfo
			{
				Name = runtimeModule != null ? new StaticString(runtimeModule.name) : StaticString.Empty,
				RuntimeModule = runtimeModule
			};
		}
	}
}
