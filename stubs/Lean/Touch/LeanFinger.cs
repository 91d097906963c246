// Stand-in for the touch input package's finger.
using UnityEngine;

namespace Lean.Touch
{
	public class LeanFinger
	{
		public int Index;

		public float Age;

		public bool Set;

		public bool LastSet;

		public bool Tap;

		public bool Expired;

		public Vector2 StartScreenPosition;

		public Vector2 LastScreenPosition;

		public Vector2 ScreenPosition;

		public bool Up
		{
			get
			{
				return !this.Set && this.LastSet;
			}
		}

		public Vector2 ScreenDelta
		{
			get
			{
				return new Vector2(this.ScreenPosition.x - this.LastScreenPosition.x, this.ScreenPosition.y - this.LastScreenPosition.y);
			}
		}

		public float GetStartScreenDistance(Vector2 point)
		{
			float dx = point.x - this.StartScreenPosition.x;
			float dy = point.y - this.StartScreenPosition.y;
			return (float)System.Math.Sqrt(dx * dx + dy * dy);
		}
	}
}
