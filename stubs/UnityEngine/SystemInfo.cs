// Stand-in for the engine's SystemInfo.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class SystemInfo
	{
		public const string unsupportedIdentifier = "n/a";

		public static string deviceUniqueIdentifier => Environment.MachineName;
		public static string deviceName => Environment.MachineName;
		public static string deviceModel => "PC";
		public static DeviceType deviceType => DeviceType.Desktop;
		public static string operatingSystem => Environment.OSVersion.ToString();
		/// <summary>
		/// Always Linux here, whatever the host; Unity reports the actual family.
		/// </summary>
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

		/// <summary>
		/// Both always true here; Unity returns false for formats the device cannot use.
		/// </summary>
		public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
		public static bool SupportsTextureFormat(TextureFormat format) => true;
	}
}
