// Stand-in for the maker's 2D affine transform: translation, rotation and scale.
using UnityEngine;

namespace Cyrotor.UI
{
	public struct AffineTransform2d
	{
		public static AffineTransform2d Identity = new AffineTransform2d(Vector2.zero, 0f, Vector2.one);

		public Vector2 Translation;

		public float Rotation;

		public Vector2 Scale;

		public AffineTransform2d(Vector2 translation, float rotation, Vector2 scale)
		{
			this.Translation = translation;
			this.Rotation = rotation;
			this.Scale = scale;
		}

		public Vector2 Transform(Vector2 point)
		{
			float cos = Mathf.Cos(this.Rotation);
			float sin = Mathf.Sin(this.Rotation);
			float x = point.x * this.Scale.x;
			float y = point.y * this.Scale.y;
			return new Vector2((cos * x) - (sin * y) + this.Translation.x, (sin * x) + (cos * y) + this.Translation.y);
		}
	}
}
