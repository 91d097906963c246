// Stand-in for the engine's Screen.
namespace UnityEngine
{
	public sealed class Screen
	{
		/// <summary>
		/// Settable here; Unity's width and height are read-only.
		/// </summary>
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static float dpi { get; set; } = 96f;
		public static bool fullScreen { get; set; }
		public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
		/// <summary>
		/// The refresh rate is fixed at 60 and resolutions lists only this one, unlike Unity, which
		/// reports the display's modes.
		/// </summary>
		public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
		public static Resolution[] resolutions => new[] { currentResolution };
		public static Rect safeArea => new Rect(0f, 0f, width, height);
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			Screen.fullScreen = fullscreen;
		}

		/// <summary>
		/// The preferred refresh rate is ignored.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			SetResolution(width, height, fullscreen);
		}

		public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
		{
			SetResolution(width, height, fullscreenMode != FullScreenMode.Windowed);
			Screen.fullScreenMode = fullscreenMode;
		}

		public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate)
		{
			SetResolution(width, height, fullscreenMode);
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }

		public override string ToString()
		{
			return this.width + " x " + this.height + " @ " + this.refreshRate + "Hz";
		}
	}

	public enum FullScreenMode
	{
		ExclusiveFullScreen = 0,
		FullScreenWindow = 1,
		MaximizedWindow = 2,
		Windowed = 3
	}

	public enum ScreenOrientation
	{
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5
	}
}
