// Stand-in for the engine's ScreenCapture.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ScreenCapture
	{
		/// <summary>
		/// Writes no file, unlike Unity, which saves a screenshot.
		/// </summary>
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
}
