// Stand-in for the engine's Display.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Display
	{
		public static Display main { get; } = new Display();
		public static Display[] displays { get; } = { main };
		/// <summary>
		/// Equals Screen.width here; Unity reports the monitor's native width.
		/// </summary>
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
}
