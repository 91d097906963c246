// Stand-in for the maker's UI scroll view.
using UnityEngine;

namespace Cyrotor.UI.Interactables
{
	public class UIScrollView : UIControl
	{
		[SerializeField]
		private UITransform content;

		[SerializeField]
		private UITransform viewport;

		public UITransform Content
		{
			get
			{
				return this.content;
			}

			set
			{
				this.content = value;
			}
		}

		public UITransform Viewport
		{
			get
			{
				return this.viewport;
			}

			set
			{
				this.viewport = value;
			}
		}

		public UIScrollBar VerticalScrollBar { get; set; } = new UIScrollBar();

		public UIScrollBar HorizontalScrollBar { get; set; } = new UIScrollBar();

		public float MinHeight { get; set; }

		public float MaxHeight { get; set; }

		public float TopMargin { get; set; }

		public float BottomMargin { get; set; }

		public bool ScrollHorizontally { get; set; }

		public bool ScrollVertically { get; set; } = true;

		public bool IgnoreMouseScrollEvent { get; set; }

		public Vector2 ScrollPosition { get; set; }

		public void ResetVertically(bool instant = false)
		{
			this.ScrollPosition = new Vector2(this.ScrollPosition.x, 0f);
		}

		public void ResetHorizontally(bool instant = false)
		{
			this.ScrollPosition = new Vector2(0f, this.ScrollPosition.y);
		}
	}

	public class UIScrollBar
	{
		public bool IsVisible { get; set; }
	}
}
