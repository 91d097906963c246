// Stand-in for the maker's UI one-dimensional table: lays its visible children in a row or column.
namespace Cyrotor.UI.Layouts
{
	public class UITable1D : UILayout
	{
		public Orientation Orientation { get; set; } = Orientation.Vertical;

		public float Spacing { get; set; }

		public float Margin { get; set; }

		public float Origin { get; set; }

		public bool AutoResize { get; set; } = true;

		protected override void Arrange(UITransform[] children)
		{
			float position = this.Margin;
			foreach (UITransform child in children)
			{
				if (!child.VisibleSelf)
				{
					continue;
				}

				if (this.Orientation == Orientation.Vertical)
				{
					child.Y = position;
					position += child.Height + this.Spacing;
				}
				else
				{
					child.X = position;
					position += child.Width + this.Spacing;
				}
			}

			if (this.AutoResize && this.UITransform != null)
			{
				float size = position - this.Spacing + this.Margin;
				if (this.Orientation == Orientation.Vertical)
				{
					this.UITransform.Height = size;
				}
				else
				{
					this.UITransform.Width = size;
				}
			}
		}
	}
}
