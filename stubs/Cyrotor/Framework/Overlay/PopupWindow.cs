// Stand-in for the framework's overlay window, drawn in the engine's OnGUI pass.
using System;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Framework.Overlay
{
	public class PopupWindow : Behaviour
	{
		[SerializeField]
		private string title;

		[SerializeField]
		private bool startVisible;

		private bool isVisible;

		private Rect windowPosition = new Rect(20f, 20f, 320f, 240f);

		public event EventHandler<EventArgs> VisibilityChanged;

		public string Title
		{
			get
			{
				return string.IsNullOrEmpty(this.title) ? this.GetType().Name : this.title;
			}
			set
			{
				this.title = value;
			}
		}

		public bool IsVisible
		{
			get
			{
				return this.isVisible;
			}
		}

		public bool IsPinned { get; set; }

		public int InstanceId
		{
			get
			{
				return this.GetInstanceID();
			}
		}

		public Rect WindowPosition
		{
			get
			{
				return this.windowPosition;
			}
			set
			{
				this.windowPosition = value;
			}
		}

		public float Width
		{
			get
			{
				return this.windowPosition.width;
			}
			set
			{
				this.windowPosition.width = value;
			}
		}

		public float Height
		{
			get
			{
				return this.windowPosition.height;
			}
			set
			{
				this.windowPosition.height = value;
			}
		}

		public float MinWidth { get; set; } = 100f;

		public float MinHeight { get; set; } = 60f;

		public PopupWindowManager PopupWindowManager { get; internal set; }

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
			if (visible)
			{
				this.OnBecomeVisible();
			}
			else
			{
				this.OnBecomeInvisible();
			}
			this.VisibilityChanged?.Invoke(this, EventArgs.Empty);
		}

		public virtual void DrawWindow()
		{
			this.windowPosition = GUILayout.Window(this.InstanceId, this.windowPosition, this.DrawWindowContent, this.Title);
		}

		private void DrawWindowContent(int instanceId)
		{
			this.OnDrawWindowTitle(instanceId);
			this.OnDrawWindowClientArea(instanceId);
		}

		protected override void Awake()
		{
			base.Awake();
			if (this.PopupWindowManager == null)
			{
				this.PopupWindowManager = this.GetComponentInParent<PopupWindowManager>();
			}
		}

		protected override IEnumerator Start()
		{
			if (this.startVisible)
			{
				this.Show();
			}
			yield break;
		}

		protected virtual void OnGUI()
		{
			if (!this.isVisible)
			{
				return;
			}
			if (this.PopupWindowManager != null && !this.PopupWindowManager.IsVisible && !this.IsPinned)
			{
				return;
			}
			this.DrawWindow();
		}

		protected virtual void OnBecomeVisible()
		{
		}

		protected virtual void OnBecomeInvisible()
		{
		}

		protected virtual void OnDrawWindowTitle(int instanceId)
		{
		}

		protected virtual void OnDrawWindowClientArea(int instanceId)
		{
		}

		protected void AdjustWindowRect(Rect rect)
		{
			rect.width = Mathf.Max(rect.width, this.MinWidth);
			rect.height = Mathf.Max(rect.height, this.MinHeight);
			this.windowPosition = rect;
		}
	}
}
