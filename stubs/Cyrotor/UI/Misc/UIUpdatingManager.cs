// Stand-in for the maker's UI updating manager: raises its pre-render event once a frame, at the first camera's pre-render, or when asked.
using System;

namespace Cyrotor.UI
{
	public class UIUpdatingManager
	{
		private static UIUpdatingManager instance;
		private static int lastFrame = -1;

		static UIUpdatingManager()
		{
			UnityEngine.Camera.onPreRender += camera =>
			{
				if (lastFrame != UnityEngine.Time.frameCount)
				{
					lastFrame = UnityEngine.Time.frameCount;
					PreRender?.Invoke();
				}
			};
		}

		public static event Action PreRender;

		public bool enabled { get; set; } = true;

		public static UIUpdatingManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new UIUpdatingManager();
				}

				return instance;
			}
		}

		public void RaisePreRender()
		{
			PreRender?.Invoke();
		}
	}
}
