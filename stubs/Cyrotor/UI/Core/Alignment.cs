// Stand-in for the maker's UI alignment.
namespace Cyrotor.UI
{
	public struct Alignment
	{
		public static readonly Alignment CenterCenter = new Alignment(HorizontalAlignment.Center, VerticalAlignment.Center);

		public HorizontalAlignment Horizontal;

		public VerticalAlignment Vertical;

		public Alignment(HorizontalAlignment horizontal, VerticalAlignment vertical)
		{
			this.Horizontal = horizontal;
			this.Vertical = vertical;
		}
	}

	public enum HorizontalAlignment
	{
		Left,
		Center,
		Right,
	}

	public enum VerticalAlignment
	{
		Top,
		Center,
		Middle = Center,
		Bottom,
	}
}
