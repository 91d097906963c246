// Stand-in for the maker's UI updating manager: raises its pre-render event when asked.
using System;

namespace Cyrotor.UI
{
	public class UIUpdatingManager
	{
		private static UIUpdatingManager instance;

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
