// Stand-in for the maker's rectangle margins.
namespace Cyrotor.UI
{
	public struct RectMargins
	{
		public static readonly RectMargins None = new RectMargins(0f, 0f, 0f, 0f);

		public float Left;

		public float Right;

		public float Top;

		public float Bottom;

		public RectMargins(float left, float right, float top, float bottom)
		{
			this.Left = left;
			this.Right = right;
			this.Top = top;
			this.Bottom = bottom;
		}

		public static bool operator ==(RectMargins left, RectMargins right)
		{
			return left.Left == right.Left && left.Right == right.Right && left.Top == right.Top && left.Bottom == right.Bottom;
		}

		public static bool operator !=(RectMargins left, RectMargins right)
		{
			return !(left == right);
		}

		public RectMargins SetLeft(float left)
		{
			this.Left = left;
			return this;
		}

		public RectMargins SetRight(float right)
		{
			this.Right = right;
			return this;
		}

		public RectMargins SetTop(float top)
		{
			this.Top = top;
			return this;
		}

		public RectMargins SetBottom(float bottom)
		{
			this.Bottom = bottom;
			return this;
		}

		public override bool Equals(object obj)
		{
			return obj is RectMargins other && this == other;
		}

		public override int GetHashCode()
		{
			return this.Left.GetHashCode() ^ this.Right.GetHashCode() ^ this.Top.GetHashCode() ^ this.Bottom.GetHashCode();
		}
	}
}
