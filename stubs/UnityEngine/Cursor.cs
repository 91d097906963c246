// Stand-in for the engine's Cursor, CursorLockMode, CursorMode, DeviceType, OperatingSystemFamily, AudioListener, Skybox, AssetBundleCreateRequest and AssetBundleRequest.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }

		/// <summary>
		/// Does nothing here; in Unity it sets the cursor image.
		/// </summary>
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

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public sealed class Skybox : Behaviour
	{
		public Material material { get; set; }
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

		/// <summary>
		/// Always holds one element here, even where Unity's request would hold several assets.
		/// </summary>
		public Object[] allAssets => new[] { this.asset };
	}
}
