// Stand-in for the embedded browser component; there is no browser engine here, so it never becomes ready and renders nothing.
using System;
using UnityEngine;

namespace ZenFulcrum.EmbeddedBrowser
{
	public class Browser : MonoBehaviour
	{
		public enum NewWindowAction
		{
			Ignore = 1,
			Redirect = 2,
			NewBrowser = 3,
			NewWindow = 4,
		}

		public event Action<JSONNode> onLoad;

		public event Action onNavStateChange;

		public IBrowserUI UIHandler { get; set; }

		public string Url { get; set; }

		public bool IsReady
		{
			get
			{
				return false;
			}
		}

		public Texture2D Texture
		{
			get
			{
				return null;
			}
		}

		public NewWindowAction NewWindowHandling { get; private set; }

		public void SetNewWindowHandler(NewWindowAction action, object handler)
		{
			this.NewWindowHandling = action;
		}

		public void WhenReady(Action callback)
		{
		}

		public void Resize(int width, int height)
		{
		}

		public void GoBack()
		{
		}

		public void GoForward()
		{
		}
	}
}
