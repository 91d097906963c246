using UnityEngine;

namespace Cyrotor.Mercury
{
	/// <summary>
	/// Random draws that the presentation uses to vary its animations (delays, offsets, curves).
	/// </summary>
	public static class RandomExtension
	{
		/// <summary>
		/// Returns -1 or 1 with even odds.
		/// </summary>
		public static float NextSign(this System.Random random)
		{
			return random.Next(2) == 0 ? -1f : 1f;
		}

		/// <summary>
		/// Returns a float between min (included) and max (excluded).
		/// </summary>
		public static float NextFloat(this System.Random random, float min, float max)
		{
			return min + (float)random.NextDouble() * (max - min);
		}

		/// <summary>
		/// Returns a float in a range given as a vector: x is the minimum and y the maximum.
		/// </summary>
		public static float NextFloat(this System.Random random, Vector2 range)
		{
			return random.NextFloat(range.x, range.y);
		}

		/// <summary>
		/// Returns an int in a range given as a vector, both ends included: x is the minimum and y the maximum.
		/// </summary>
		public static int Next(this System.Random random, Vector2Int range)
		{
			return random.Next(range.x, range.y + 1);
		}
	}
}
