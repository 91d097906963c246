// Stand-in for the maker's 2D affine transform.
using UnityEngine;

namespace Cyrotor.UI
{
	public struct AffineTransform2d
	{
		public static readonly AffineTransform2d Identity = new AffineTransform2d(1f, 0f, 0f, 1f, 0f, 0f);

		public float M00;

		public float M01;

		public float M10;

		public float M11;

		public float Tx;

		public float Ty;

		public AffineTransform2d(float m00, float m01, float m10, float m11, float tx, float ty)
		{
			this.M00 = m00;
			this.M01 = m01;
			this.M10 = m10;
			this.M11 = m11;
			this.Tx = tx;
			this.Ty = ty;
		}

		public AffineTransform2d(Vector2 translation, float rotation, Vector2 scale)
		{
			float cos = (float)System.Math.Cos(rotation);
			float sin = (float)System.Math.Sin(rotation);
			this.M00 = cos * scale.x;
			this.M01 = -sin * scale.y;
			this.M10 = sin * scale.x;
			this.M11 = cos * scale.y;
			this.Tx = translation.x;
			this.Ty = translation.y;
		}

		public Vector2 Translation
		{
			get
			{
				return new Vector2(this.Tx, this.Ty);
			}

			set
			{
				this.Tx = value.x;
				this.Ty = value.y;
			}
		}

		public float Rotation
		{
			get
			{
				return (float)System.Math.Atan2(this.M10, this.M00);
			}

			set
			{
				this = new AffineTransform2d(this.Translation, value, this.Scale);
			}
		}

		public Vector2 Scale
		{
			get
			{
				return new Vector2((float)System.Math.Sqrt((this.M00 * this.M00) + (this.M10 * this.M10)), (float)System.Math.Sqrt((this.M01 * this.M01) + (this.M11 * this.M11)));
			}

			set
			{
				this = new AffineTransform2d(this.Translation, this.Rotation, value);
			}
		}

		public Vector2 Transform(Vector2 point)
		{
			return new Vector2((this.M00 * point.x) + (this.M01 * point.y) + this.Tx, (this.M10 * point.x) + (this.M11 * point.y) + this.Ty);
		}
	}
}
