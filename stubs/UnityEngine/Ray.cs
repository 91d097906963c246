// Stand-in for the engine's Ray.
using System;

namespace UnityEngine
{
	public struct Ray
	{
		private Vector3 originValue;
		private Vector3 directionValue;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.originValue = origin;
			this.directionValue = direction.normalized;
		}

		public Vector3 origin
		{
			get => this.originValue;
			set => this.originValue = value;
		}

		public Vector3 direction
		{
			get => this.directionValue;
			set => this.directionValue = value.normalized;
		}

		public Vector3 GetPoint(float distance) => this.originValue + this.directionValue * distance;

		public override string ToString() => string.Format("Origin: {0}, Dir: {1}", this.originValue, this.directionValue);
	}
}
