// Stand-in for the maker's UI windows group: holds its windows and finds them by type; a window's show that waits until the window is ready is tried again each frame.
using Cyrotor.Framework;
using UnityEngine;

namespace Cyrotor.UI.Windows
{
	public abstract class UIWindowsGroup : MonoBehaviour
	{
		[SerializeField]
		protected UIWindow[] windows;

		private bool visible = true;

		public LoadingState LoadingState { get; protected set; }

		public int Length
		{
			get
			{
				this.EnsureWindows();
				return this.windows.Length;
			}
		}

		public bool Visible
		{
			get
			{
				return this.visible;
			}
		}

		public UIWindow GetWindow(int index)
		{
			this.EnsureWindows();
			return this.windows[index];
		}

		public T GetWindow<T>() where T : UIWindow
		{
			this.EnsureWindows();
			for (int index = 0; index < this.windows.Length; index++)
			{
				if (this.windows[index] is T window)
				{
					return window;
				}
			}

			return null;
		}

		public virtual void PostLoad()
		{
			this.LoadingState = LoadingState.Loaded;
		}

		public virtual void PreUnload()
		{
			this.LoadingState = LoadingState.NotLoaded;
		}

		public virtual void OnRuntimeStateChanged(FiniteState newState)
		{
		}

		public virtual bool CatchInputEvent(ref InputEvent inputEvent)
		{
			this.EnsureWindows();

			for (int index = this.windows.Length - 1; index >= 0; index--)
			{
				UIWindow window = this.windows[index];
				if (window != null && window.Shown && window.CatchInputEvent(ref inputEvent))
				{
					return true;
				}
			}

			return false;
		}

		public virtual void ShowWindow(UIWindow window, bool instant = false)
		{
			if (window != null)
			{
				window.ShowWindow(instant);
			}
		}

		public virtual void HideWindow(UIWindow window, bool instant = false)
		{
			if (window != null)
			{
				window.HideWindow(instant);
			}
		}

		public void UpdateVisibility(bool visible, bool instant = false)
		{
			this.visible = visible;
			if (!visible && this.windows != null)
			{
				for (int index = 0; index < this.windows.Length; index++)
				{
					if (this.windows[index] != null)
					{
						this.windows[index].HideWindow(instant);
					}
				}
			}
		}

		internal void UpdateWindows()
		{
			this.EnsureWindows();

			for (int index = 0; index < this.windows.Length; index++)
			{
				UIWindow window = this.windows[index];
				if (window != null && window.IsShowPending)
				{
					window.ShowWindow();
				}

				if (window != null && window.Shown)
				{
					window.UpdatePanel();
				}
			}
		}

		private void EnsureWindows()
		{
			if (this.windows == null || this.windows.Length == 0)
			{
				this.windows = this.GetComponentsInChildren<UIWindow>(true) ?? new UIWindow[0];
			}
		}
	}
}
