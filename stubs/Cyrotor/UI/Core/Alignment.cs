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

		public static bool operator ==(Alignment left, Alignment right)
		{
			return left.Horizontal == right.Horizontal && left.Vertical == right.Vertical;
		}

		public static bool operator !=(Alignment left, Alignment right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			return obj is Alignment other && this == other;
		}

		public override int GetHashCode()
		{
			return ((int)this.Horizontal * 8) + (int)this.Vertical;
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
