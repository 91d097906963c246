// Stand-in for the engine's Plane.
using System;

namespace UnityEngine
{
	public struct Plane
	{
		private Vector3 normalValue;
		private float distanceValue;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			this.normalValue = inNormal.normalized;
			this.distanceValue = -Vector3.Dot(this.normalValue, inPoint);
		}

		public Plane(Vector3 inNormal, float d)
		{
			this.normalValue = inNormal.normalized;
			this.distanceValue = d;
		}

		public Plane(Vector3 a, Vector3 b, Vector3 c)
		{
			this.normalValue = Vector3.Normalize(Vector3.Cross(b - a, c - a));
			this.distanceValue = -Vector3.Dot(this.normalValue, a);
		}

		public Vector3 normal
		{
			get => this.normalValue;
			set => this.normalValue = value;
		}

		public float distance
		{
			get => this.distanceValue;
			set => this.distanceValue = value;
		}

		public Plane flipped => new Plane(-this.normalValue, -this.distanceValue);

		public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint)
		{
			this.normalValue = inNormal.normalized;
			this.distanceValue = -Vector3.Dot(this.normalValue, inPoint);
		}

		public void Set3Points(Vector3 a, Vector3 b, Vector3 c)
		{
			this = new Plane(a, b, c);
		}

		public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(this.normalValue, point) + this.distanceValue;
		public bool GetSide(Vector3 point) => this.GetDistanceToPoint(point) > 0f;
		public bool SameSide(Vector3 inPt0, Vector3 inPt1) => this.GetSide(inPt0) == this.GetSide(inPt1);
		public Vector3 ClosestPointOnPlane(Vector3 point) => point - this.normalValue * this.GetDistanceToPoint(point);

		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, this.normalValue);
			float ndot = -Vector3.Dot(ray.origin, this.normalValue) - this.distanceValue;
			if (Mathf.Approximately(vdot, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}
	}
}
