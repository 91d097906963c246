// Stand-in for the engine's Rect.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Rect : IEquatable<Rect>
	{
		private float m_XMin;
		private float m_YMin;
		private float m_Width;
		private float m_Height;

		public Rect(float x, float y, float width, float height)
		{
			this.m_XMin = x;
			this.m_YMin = y;
			this.m_Width = width;
			this.m_Height = height;
		}

		public Rect(Vector2 position, Vector2 size)
		{
			this.m_XMin = position.x;
			this.m_YMin = position.y;
			this.m_Width = size.x;
			this.m_Height = size.y;
		}

		public Rect(Rect source)
		{
			this.m_XMin = source.m_XMin;
			this.m_YMin = source.m_YMin;
			this.m_Width = source.m_Width;
			this.m_Height = source.m_Height;
		}

		public static Rect zero => new Rect(0f, 0f, 0f, 0f);

		public float x
		{
			get => this.m_XMin;
			set => this.m_XMin = value;
		}

		public float y
		{
			get => this.m_YMin;
			set => this.m_YMin = value;
		}

		public float width
		{
			get => this.m_Width;
			set => this.m_Width = value;
		}

		public float height
		{
			get => this.m_Height;
			set => this.m_Height = value;
		}

		public Vector2 position
		{
			get => new Vector2(this.m_XMin, this.m_YMin);
			set
			{
				this.m_XMin = value.x;
				this.m_YMin = value.y;
			}
		}

		public Vector2 size
		{
			get => new Vector2(this.m_Width, this.m_Height);
			set
			{
				this.m_Width = value.x;
				this.m_Height = value.y;
			}
		}

		public Vector2 center
		{
			get => new Vector2(this.x + this.m_Width / 2f, this.y + this.m_Height / 2f);
			set
			{
				this.m_XMin = value.x - this.m_Width / 2f;
				this.m_YMin = value.y - this.m_Height / 2f;
			}
		}

		public Vector2 min
		{
			get => new Vector2(this.xMin, this.yMin);
			set
			{
				this.xMin = value.x;
				this.yMin = value.y;
			}
		}

		public Vector2 max
		{
			get => new Vector2(this.xMax, this.yMax);
			set
			{
				this.xMax = value.x;
				this.yMax = value.y;
			}
		}

		public float xMin
		{
			get => this.m_XMin;
			set
			{
				float oldMax = this.xMax;
				this.m_XMin = value;
				this.m_Width = oldMax - this.m_XMin;
			}
		}

		public float yMin
		{
			get => this.m_YMin;
			set
			{
				float oldMax = this.yMax;
				this.m_YMin = value;
				this.m_Height = oldMax - this.m_YMin;
			}
		}

		public float xMax
		{
			get => this.m_Width + this.m_XMin;
			set => this.m_Width = value - this.m_XMin;
		}

		public float yMax
		{
			get => this.m_Height + this.m_YMin;
			set => this.m_Height = value - this.m_YMin;
		}

		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);

		public void Set(float x, float y, float width, float height)
		{
			this.m_XMin = x;
			this.m_YMin = y;
			this.m_Width = width;
			this.m_Height = height;
		}

		public bool Contains(Vector2 point) => point.x >= this.xMin && point.x < this.xMax && point.y >= this.yMin && point.y < this.yMax;
		public bool Contains(Vector3 point) => this.Contains(new Vector2(point.x, point.y));

		public bool Overlaps(Rect other) => other.xMax > this.xMin && other.xMin < this.xMax && other.yMax > this.yMin && other.yMin < this.yMax;

		public static Vector2 NormalizedToPoint(Rect rectangle, Vector2 normalizedRectCoordinates)
		{
			return new Vector2(Mathf.Lerp(rectangle.x, rectangle.xMax, normalizedRectCoordinates.x), Mathf.Lerp(rectangle.y, rectangle.yMax, normalizedRectCoordinates.y));
		}

		public static Vector2 PointToNormalized(Rect rectangle, Vector2 point)
		{
			return new Vector2(Mathf.InverseLerp(rectangle.x, rectangle.xMax, point.x), Mathf.InverseLerp(rectangle.y, rectangle.yMax, point.y));
		}

		public static bool operator ==(Rect lhs, Rect rhs) => lhs.Equals(rhs);
		public static bool operator !=(Rect lhs, Rect rhs) => !lhs.Equals(rhs);

		public override bool Equals(object other) => other is Rect r && this.Equals(r);
		/// <summary>
		/// Fields are compared with ==, so a NaN field makes a rect unequal to itself. Unity's
		/// Equals uses float.Equals, which treats NaN as equal to NaN.
		/// </summary>
		public bool Equals(Rect other) => this.x == other.x && this.y == other.y && this.width == other.width && this.height == other.height;
		public override int GetHashCode() => this.x.GetHashCode() ^ (this.width.GetHashCode() << 2) ^ (this.y.GetHashCode() >> 2) ^ (this.height.GetHashCode() >> 1);
		public override string ToString() => string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", this.x, this.y, this.width, this.height);
	}
}
