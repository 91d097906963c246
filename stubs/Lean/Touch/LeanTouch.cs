// Stand-in for the touch input package's finger registry; there is no touch screen here, so it holds no fingers unless a caller adds them.
using System.Collections.Generic;

namespace Lean.Touch
{
	public static class LeanTouch
	{
		public static List<LeanFinger> Fingers = new List<LeanFinger>(10);
	}
}
