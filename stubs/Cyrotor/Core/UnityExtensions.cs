// Stand-in for the framework's helpers on the engine's math and transform types.
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor
{
	public static class UnityExtensions
	{
		public static Vector2 ToXZVector2(this Vector3 vector)
		{
			return new Vector2(vector.x, vector.z);
		}

		public static Vector3 ToXZVector3(this Vector2 vector)
		{
			return new Vector3(vector.x, 0f, vector.y);
		}

		public static Vector3 Flatten(this Vector3 vector)
		{
			return new Vector3(vector.x, 0f, vector.z);
		}

		public static Vector2 xy(this Vector3 vector)
		{
			return new Vector2(vector.x, vector.y);
		}

		public static Vector2 xy(this Vector2 vector)
		{
			return vector;
		}

		public static Color ChangeAlpha(this Color color, float alpha)
		{
			return new Color(color.r, color.g, color.b, alpha);
		}

		public static IEnumerable<Transform> GetChildren(this Transform transform)
		{
			for (int index = 0; index < transform.childCount; index++)
			{
				yield return transform.GetChild(index);
			}
		}
	}
}
