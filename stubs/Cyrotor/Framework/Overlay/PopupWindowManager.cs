// Stand-in for the framework's overlay manager: holds the overlay windows and shows or hides them.
using System;
using System.Collections.Generic;

namespace Cyrotor.Framework.Overlay
{
	public class PopupWindowManager : Behaviour
	{
		private readonly List<PopupWindow> popupWindows = new List<PopupWindow>();

		private bool isVisible;

		public event Action<bool> VisibilityChanged;

		public bool IsVisible
		{
			get
			{
				return this.isVisible;
			}
		}

		public IEnumerable<PopupWindow> PopupWindows
		{
			get
			{
				return this.popupWindows;
			}
		}

		public void Show()
		{
			this.SetVisible(true);
		}

		public void Hide()
		{
			this.SetVisible(false);
		}

		public void ToggleVisibility()
		{
			this.SetVisible(!this.isVisible);
		}

		public void SetVisible(bool visible)
		{
			if (this.isVisible == visible)
			{
				return;
			}
			this.isVisible = visible;
			this.OnVisibilityChanged(EventArgs.Empty);
		}

		public void RegisterPopupWindow(PopupWindow window)
		{
			if (window != null && !this.popupWindows.Contains(window))
			{
				this.popupWindows.Add(window);
				window.PopupWindowManager = this;
			}
		}

		public void UnregisterPopupWindow(PopupWindow window)
		{
			this.popupWindows.Remove(window);
		}

		public T GetPopupWindow<T>() where T : PopupWindow
		{
			this.Refresh();
			foreach (PopupWindow window in this.popupWindows)
			{
				if (window is T match)
				{
					return match;
				}
			}
			return null;
		}

		public T ShowPopupWindow<T>() where T : PopupWindow
		{
			T window = this.GetPopupWindow<T>();
			window?.Show();
			return window;
		}

		public void HidePopupWindow<T>() where T : PopupWindow
		{
			this.GetPopupWindow<T>()?.Hide();
		}

		public void Refresh()
		{
			foreach (PopupWindow window in this.GetComponentsInChildren<PopupWindow>(true))
			{
				this.RegisterPopupWindow(window);
			}
			this.popupWindows.RemoveAll(window => window == null);
		}

		protected override void Awake()
		{
			base.Awake();
			this.Refresh();
		}

		protected new virtual void Start()
		{
			this.Refresh();
		}

		protected virtual void Update()
		{
		}

		protected virtual void OnVisibilityChanged(EventArgs eventArgs)
		{
			this.VisibilityChanged?.Invoke(this.isVisible);
		}
	}
}
