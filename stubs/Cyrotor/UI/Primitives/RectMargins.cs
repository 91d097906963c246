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
	}
}
