// Stand-in for the maker's colour interpolator.
using UnityEngine;

namespace Cyrotor.UI.Interpolators
{
	public static class ColorInterpolator
	{
		public static void Interpolate(Color origin, Color target, float ratio, ref Color result)
		{
			result = new Color(
				origin.r + ((target.r - origin.r) * ratio),
				origin.g + ((target.g - origin.g) * ratio),
				origin.b + ((target.b - origin.b) * ratio),
				origin.a + ((target.a - origin.a) * ratio));
		}
	}
}
