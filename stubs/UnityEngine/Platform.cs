// Stand-in for the engine's Display, Cursor, SystemInfo, ScreenCapture, AudioListener, Skybox and AssetBundle.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Display
	{
		public static Display main { get; } = new Display();
		public static Display[] displays { get; } = { main };
		public int systemWidth => Screen.width;
		public int systemHeight => Screen.height;
		public int renderingWidth => Screen.width;
		public int renderingHeight => Screen.height;
		public bool active => true;

		public void Activate()
		{
		}

		public void Activate(int width, int height, int refreshRate)
		{
		}

		public void SetRenderingResolution(int w, int h)
		{
		}
	}

	public class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }

		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
		}
	}

	public enum CursorLockMode
	{
		None = 0,
		Locked = 1,
		Confined = 2
	}

	public enum CursorMode
	{
		Auto = 0,
		ForceSoftware = 1
	}

	public sealed class SystemInfo
	{
		public const string unsupportedIdentifier = "n/a";

		public static string deviceUniqueIdentifier => Environment.MachineName;
		public static string deviceName => Environment.MachineName;
		public static string deviceModel => "PC";
		public static DeviceType deviceType => DeviceType.Desktop;
		public static string operatingSystem => Environment.OSVersion.ToString();
		public static OperatingSystemFamily operatingSystemFamily => OperatingSystemFamily.Linux;
		public static string processorType => "CPU";
		public static int processorCount => Environment.ProcessorCount;
		public static int processorFrequency => 0;
		public static int systemMemorySize => 16384;
		public static string graphicsDeviceName => "Null Device";
		public static string graphicsDeviceVendor => string.Empty;
		public static int graphicsDeviceID => 0;
		public static int graphicsDeviceVendorID => 0;
		public static string graphicsDeviceVersion => "NULL 1.0";
		public static int graphicsMemorySize => 0;
		public static int graphicsShaderLevel => 50;
		public static bool graphicsMultiThreaded => false;
		public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
		public static int maxTextureSize => 16384;
		public static bool supportsComputeShaders => false;
		public static bool supportsInstancing => false;
		public static bool supportsAsyncGPUReadback => false;
		public static int supportedRenderTargetCount => 8;
		public static bool supportsShadows => true;
		public static string batteryStatus => "Unknown";
		public static float batteryLevel => -1f;

		public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
		public static bool SupportsTextureFormat(TextureFormat format) => true;
	}

	public enum DeviceType
	{
		Unknown = 0,
		Handheld = 1,
		Console = 2,
		Desktop = 3
	}

	public enum OperatingSystemFamily
	{
		Other = 0,
		MacOSX = 1,
		Windows = 2,
		Linux = 3
	}

	public class ScreenCapture
	{
		public static void CaptureScreenshot(string filename)
		{
		}

		public static void CaptureScreenshot(string filename, int superSize)
		{
		}

		public static Texture2D CaptureScreenshotAsTexture()
		{
			return new Texture2D(Screen.width, Screen.height);
		}

		public static Texture2D CaptureScreenshotAsTexture(int superSize)
		{
			return CaptureScreenshotAsTexture();
		}
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public sealed class Skybox : Behaviour
	{
		public Material material { get; set; }
	}

	public sealed class AssetBundle : Object
	{
		private static readonly List<AssetBundle> loaded = new List<AssetBundle>();

		private AssetBundle()
		{
		}

		public bool isStreamedSceneAssetBundle => false;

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

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundleCreateRequest(AssetBundle bundle)
		{
			this.assetBundle = bundle;
		}

		public AssetBundle assetBundle { get; }
	}

	public class AssetBundleRequest : ResourceRequest
	{
		internal AssetBundleRequest(Object asset)
			: base(asset)
		{
		}

		public Object[] allAssets => new[] { this.asset };
	}
}
