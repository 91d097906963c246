// Stand-in for the maker's UI two-dimensional table: lays its visible children in a grid.
namespace Cyrotor.UI.Layouts
{
	public class UITable2D : UILayout
	{
		[field: UnityEngine.SerializeField]
		public int FixedLinesCount { get; set; }

		public int FixedColumnsCount { get; set; }

		public float HorizontalSpacing { get; set; }

		public float VerticalSpacing { get; set; }

		public float HorizontalMargin { get; set; }

		public float VerticalMargin { get; set; }

		public bool AutoResize { get; set; }

		protected override void Arrange(UITransform[] children)
		{
			int columns = this.FixedColumnsCount > 0 ? this.FixedColumnsCount : 1;
			int index = 0;
			foreach (UITransform child in children)
			{
				if (!child.VisibleSelf)
				{
					continue;
				}

				int column = index % columns;
				int line = index / columns;
				child.X = this.HorizontalMargin + (column * (child.Width + this.HorizontalSpacing));
				child.Y = this.VerticalMargin + (line * (child.Height + this.VerticalSpacing));
				index++;
			}
		}
	}
}
