// Stand-in for the engine's Bounds.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Bounds : IEquatable<Bounds>
	{
		private Vector3 m_Center;
		private Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.m_Center = center;
			this.m_Extents = size * 0.5f;
		}

		public Vector3 center
		{
			get => this.m_Center;
			set => this.m_Center = value;
		}

		public Vector3 size
		{
			get => this.m_Extents * 2f;
			set => this.m_Extents = value * 0.5f;
		}

		public Vector3 extents
		{
			get => this.m_Extents;
			set => this.m_Extents = value;
		}

		public Vector3 min
		{
			get => this.m_Center - this.m_Extents;
			set => this.SetMinMax(value, this.max);
		}

		public Vector3 max
		{
			get => this.m_Center + this.m_Extents;
			set => this.SetMinMax(this.min, value);
		}

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			this.m_Extents = (max - min) * 0.5f;
			this.m_Center = min + this.m_Extents;
		}

		public void Encapsulate(Vector3 point)
		{
			this.SetMinMax(Vector3.Min(this.min, point), Vector3.Max(this.max, point));
		}

		public void Encapsulate(Bounds bounds)
		{
			this.Encapsulate(bounds.center - bounds.extents);
			this.Encapsulate(bounds.center + bounds.extents);
		}

		public void Expand(float amount)
		{
			amount *= 0.5f;
			this.m_Extents += new Vector3(amount, amount, amount);
		}

		public void Expand(Vector3 amount)
		{
			this.m_Extents += amount * 0.5f;
		}

		public bool Contains(Vector3 point)
		{
			Vector3 mn = this.min;
			Vector3 mx = this.max;
			return point.x >= mn.x && point.x <= mx.x && point.y >= mn.y && point.y <= mx.y && point.z >= mn.z && point.z <= mx.z;
		}

		public bool Intersects(Bounds bounds)
		{
			return this.min.x <= bounds.max.x && this.max.x >= bounds.min.x && this.min.y <= bounds.max.y && this.max.y >= bounds.min.y && this.min.z <= bounds.max.z && this.max.z >= bounds.min.z;
		}

		public bool IntersectRay(Ray ray)
		{
			return this.IntersectRay(ray, out float distance);
		}

		public bool IntersectRay(Ray ray, out float distance)
		{
			Vector3 mn = this.min;
			Vector3 mx = this.max;
			float tMin = float.NegativeInfinity;
			float tMax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float origin = ray.origin[i];
				float direction = ray.direction[i];
				if (Math.Abs(direction) < 1E-08f)
				{
					if (origin < mn[i] || origin > mx[i])
					{
						distance = 0f;
						return false;
					}
					continue;
				}
				float t1 = (mn[i] - origin) / direction;
				float t2 = (mx[i] - origin) / direction;
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				tMin = Math.Max(tMin, t1);
				tMax = Math.Min(tMax, t2);
				if (tMin > tMax)
				{
					distance = 0f;
					return false;
				}
			}
			if (tMax < 0f)
			{
				distance = 0f;
				return false;
			}
			distance = tMin < 0f ? 0f : tMin;
			return true;
		}

		public Vector3 ClosestPoint(Vector3 point) => Vector3.Min(Vector3.Max(point, this.min), this.max);

		public float SqrDistance(Vector3 point) => (this.ClosestPoint(point) - point).sqrMagnitude;

		public static bool operator ==(Bounds lhs, Bounds rhs) => lhs.center == rhs.center && lhs.extents == rhs.extents;
		public static bool operator !=(Bounds lhs, Bounds rhs) => !(lhs == rhs);

		public override bool Equals(object other) => other is Bounds b && this.Equals(b);
		public bool Equals(Bounds other) => this.center.Equals(other.center) && this.extents.Equals(other.extents);
		public override int GetHashCode() => this.center.GetHashCode() ^ (this.extents.GetHashCode() << 2);
		public override string ToString() => string.Format("Center: {0}, Extents: {1}", this.m_Center, this.m_Extents);
	}
}
