// Stand-in for the touch input package's gesture computations over a set of fingers.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
	public static class LeanGesture
	{
		public static Vector2 GetScreenDelta(List<LeanFinger> fingers)
		{
			Vector2 current = LeanGesture.Center(fingers, false);
			Vector2 last = LeanGesture.Center(fingers, true);
			return new Vector2(current.x - last.x, current.y - last.y);
		}

		public static float GetScreenDistance(List<LeanFinger> fingers)
		{
			return LeanGesture.Distance(fingers, LeanGesture.Center(fingers, false), false);
		}

		/// <summary>
		/// This stub ignores wheelSensitivity, unlike Lean Touch, where a non-zero value also moves
		/// the ratio by the mouse wheel. Here the ratio comes only from finger spread: it is 1 for
		/// fewer than two fingers or zero current spread, and otherwise the last spread divided by
		/// the current spread.
		/// </summary>
		public static float GetPinchRatio(List<LeanFinger> fingers, float wheelSensitivity = 0f)
		{
			if (fingers == null || fingers.Count < 2)
			{
				return 1f;
			}
			float distance = LeanGesture.Distance(fingers, LeanGesture.Center(fingers, false), false);
			float lastDistance = LeanGesture.Distance(fingers, LeanGesture.Center(fingers, true), true);
			if (distance <= 0f)
			{
				return 1f;
			}
			return lastDistance / distance;
		}

		private static Vector2 Center(List<LeanFinger> fingers, bool last)
		{
			float x = 0f;
			float y = 0f;
			int count = 0;
			if (fingers != null)
			{
				for (int index = 0; index < fingers.Count; index++)
				{
					LeanFinger finger = fingers[index];
					if (finger != null)
					{
						Vector2 position = last ? finger.LastScreenPosition : finger.ScreenPosition;
						x += position.x;
						y += position.y;
						count++;
					}
				}
			}
			return count > 0 ? new Vector2(x / count, y / count) : new Vector2(0f, 0f);
		}

		private static float Distance(List<LeanFinger> fingers, Vector2 center, bool last)
		{
			float total = 0f;
			int count = 0;
			if (fingers != null)
			{
				for (int index = 0; index < fingers.Count; index++)
				{
					LeanFinger finger = fingers[index];
					if (finger != null)
					{
						Vector2 position = last ? finger.LastScreenPosition : finger.ScreenPosition;
						float dx = position.x - center.x;
						float dy = position.y - center.y;
						total += (float)System.Math.Sqrt(dx * dx + dy * dy);
						count++;
					}
				}
			}
			return count > 0 ? total / count : 0f;
		}
	}
}
