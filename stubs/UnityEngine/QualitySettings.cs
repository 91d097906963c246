// Stand-in for the engine's QualitySettings.
namespace UnityEngine
{
	public sealed class QualitySettings : Object
	{
		private static int level = 3;

		public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
		public static int vSyncCount { get; set; } = 1;
		public static int antiAliasing { get; set; }
		public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
		public static int masterTextureLimit { get; set; }
		public static float lodBias { get; set; } = 1f;
		public static int maximumLODLevel { get; set; }
		public static float shadowDistance { get; set; } = 150f;
		public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
		public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;
		public static int shadowCascades { get; set; } = 4;
		public static int pixelLightCount { get; set; } = 4;
		public static bool softParticles { get; set; }
		public static bool realtimeReflectionProbes { get; set; } = true;
		public static int maxQueuedFrames { get; set; } = 2;
		public static bool streamingMipmapsActive { get; set; }
		public static int asyncUploadTimeSlice { get; set; } = 2;
		public static int asyncUploadBufferSize { get; set; } = 16;
		/// <summary>
		/// This is always Linear in this stub, while Unity reports the color space set for the
		/// project.
		/// </summary>
		public static ColorSpace activeColorSpace => ColorSpace.Linear;
		public static ColorSpace desiredColorSpace => ColorSpace.Linear;

		public static int GetQualityLevel()
		{
			return level;
		}

		public static void SetQualityLevel(int index)
		{
			SetQualityLevel(index, true);
		}

		/// <summary>
		/// This only stores the clamped index and ignores applyExpensiveChanges. Unity also applies
		/// that level's settings to the other properties, which keep their current values here.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			level = Mathf.Clamp(index, 0, names.Length - 1);
		}

		public static void IncreaseLevel()
		{
			SetQualityLevel(level + 1);
		}

		public static void DecreaseLevel()
		{
			SetQualityLevel(level - 1);
		}
	}

	public enum AnisotropicFiltering
	{
		Disable = 0,
		Enable = 1,
		ForceEnable = 2
	}

	public enum ShadowQuality
	{
		Disable = 0,
		HardOnly = 1,
		All = 2
	}

	public enum ShadowResolution
	{
		Low = 0,
		Medium = 1,
		High = 2,
		VeryHigh = 3
	}

	public enum ColorSpace
	{
		Uninitialized = -1,
		Gamma = 0,
		Linear = 1
	}
}
