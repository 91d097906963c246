// Stand-in for the maker's UI view: a screen-sized output with standardized coordinates.
using UnityEngine;
using UnityEngine.Rendering;

namespace Cyrotor.UI
{
	public class UIView : UIComponent, IUIFullscreenView
	{
		private static readonly System.Collections.Generic.List<UIView> allActiveViews = new System.Collections.Generic.List<UIView>();

		public static System.Collections.Generic.List<UIView> AllActiveViews
		{
			get
			{
				return allActiveViews;
			}
		}

		public int OutputWidth { get; set; } = 1920;

		public int OutputHeight { get; set; } = 1080;

		public Vector2 EditionWidthHeight { get; set; } = new Vector2(1920f, 1080f);

		public Matrix4x4 ProjectionMatrix { get; set; } = Matrix4x4.identity;

		public CommandBuffer CommandBuffer { get; set; }

		public Rect RenderedRect
		{
			get
			{
				return new Rect(0f, 0f, this.OutputWidth, this.OutputHeight);
			}
		}

		public Rect Viewport
		{
			get
			{
				return new Rect(0f, 0f, this.OutputWidth, this.OutputHeight);
			}
		}

		public Rect StandardizedRect
		{
			get
			{
				return new Rect(0f, 0f, this.EditionWidthHeight.x, this.EditionWidthHeight.y);
			}
		}

		public bool ShouldBeViewed(int groupIndex, int layerIdentifier)
		{
			return true;
		}

		public Vector2 StandardizedPositionToScreenPosition(Vector2 standardizedPosition)
		{
			float scaleX = this.EditionWidthHeight.x > 0f ? this.OutputWidth / this.EditionWidthHeight.x : 1f;
			float scaleY = this.EditionWidthHeight.y > 0f ? this.OutputHeight / this.EditionWidthHeight.y : 1f;
			return new Vector2(standardizedPosition.x * scaleX, standardizedPosition.y * scaleY);
		}

		public Rect StandardizedRectToScreenRect(Rect standardizedRect)
		{
			Vector2 position = this.StandardizedPositionToScreenPosition(new Vector2(standardizedRect.x, standardizedRect.y));
			Vector2 size = this.StandardizedPositionToScreenPosition(new Vector2(standardizedRect.width, standardizedRect.height));
			return new Rect(position.x, position.y, size.x, size.y);
		}
	}
}
