// Stand-in for the maker's UI value interpolators.
using UnityEngine;

namespace Cyrotor.UI
{
	public static class InterpolationUtils
	{
		public static class FloatInterpolator
		{
			public static void Interpolate(float origin, float target, float ratio, ref float result)
			{
				result = origin + ((target - origin) * ratio);
			}
		}

		public static class Vector3Interpolator
		{
			public static void Interpolate(Vector3 origin, Vector3 target, float ratio, ref Vector3 result)
			{
				result = origin + ((target - origin) * ratio);
			}
		}

		public static class ColorInterpolator
		{
			public static void Interpolate(Color origin, Color target, float ratio, ref Color result)
			{
				Cyrotor.UI.Interpolators.ColorInterpolator.Interpolate(origin, target, ratio, ref result);
			}
		}

		public static class GradientInterpolator
		{
			public static void Interpolate(UIGradient origin, UIGradient target, float ratio, ref UIGradient result)
			{
				UIGradient source = ratio < 1f ? origin : target;
				if (source == null)
				{
					result = null;
					return;
				}
				if (result == null || result == origin || result == target)
				{
					result = new UIGradient();
				}
				result.SetKeys(source.ColorKeys, source.AlphaKeys);
				result.Orientation = source.Orientation;
				result.LineAngle = source.LineAngle;
				result.RadialPosition = source.RadialPosition;
			}
		}
	}
}
