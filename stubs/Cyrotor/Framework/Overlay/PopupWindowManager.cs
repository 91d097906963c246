// Stand-in for the framework's overlay manager: holds one of each overlay window of the game, shows or hides the overlay on its key (the back quote) and lists the windows while shown.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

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
			string framework = typeof(PopupWindow).Assembly.GetName().Name;
			IEnumerable<Type> windowTypes = AppDomain.CurrentDomain.GetAssemblies()
				.Where(assembly => assembly.GetReferencedAssemblies().Any(reference => reference.Name == framework))
				.SelectMany(assembly => assembly.GetTypes())
				.Where(type => typeof(PopupWindow).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters)
				.OrderBy(type => type.Name, StringComparer.Ordinal);
			foreach (Type type in windowTypes)
			{
				if (!this.popupWindows.Any(window => window.GetType() == type))
				{
					PopupWindow window = (PopupWindow)UnityEngine.Object.Instantiate(Resources.Load(type.Name, type), this.transform);
					window.name = type.Name;
					this.RegisterPopupWindow(window);
				}
			}
		}

		protected new virtual void Start()
		{
			this.Refresh();
		}

		protected virtual void Update()
		{
			if (UnityEngine.Input.GetKeyDown(KeyCode.BackQuote))
			{
				this.ToggleVisibility();
			}
		}

		private void OnGUI()
		{
			if (!this.isVisible)
			{
				return;
			}
			this.popupWindows.RemoveAll(window => window == null);
			GUILayout.BeginVertical(FloatingWindowManager.Styles.FloatingWindowToolbar);
			foreach (PopupWindow window in this.popupWindows.ToArray())
			{
				if (GUILayout.Toggle(window.IsVisible, window.Title, FloatingWindowManager.Styles.FloatingWindowToolbarButton) != window.IsVisible)
				{
					window.ToggleVisibility();
				}
			}
			GUILayout.EndVertical();
		}

		protected virtual void OnVisibilityChanged(EventArgs eventArgs)
		{
			this.VisibilityChanged?.Invoke(this.isVisible);
		}
	}
}
