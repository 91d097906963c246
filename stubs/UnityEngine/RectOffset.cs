// Stand-in for the engine's RectOffset.
namespace UnityEngine
{
	public class RectOffset
	{
		public RectOffset()
		{
		}

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}

		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
		public int horizontal => this.left + this.right;
		public int vertical => this.top + this.bottom;

		public Rect Add(Rect rect)
		{
			return new Rect(rect.x - this.left, rect.y - this.top, rect.width + this.horizontal, rect.height + this.vertical);
		}

		public Rect Remove(Rect rect)
		{
			return new Rect(rect.x + this.left, rect.y + this.top, rect.width - this.horizontal, rect.height - this.vertical);
		}

		public override string ToString()
		{
			return string.Format("RectOffset (l:{0} r:{1} t:{2} b:{3})", this.left, this.right, this.top, this.bottom);
		}
	}
}
