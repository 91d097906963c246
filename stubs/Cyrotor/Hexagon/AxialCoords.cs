// Stand-in for the framework's axial hexagon coordinates.
using System;

namespace Cyrotor.Hexagon
{
	[Serializable]
	public struct AxialCoords : IEquatable<AxialCoords>
	{
		public static readonly AxialCoords East = new AxialCoords(1, 0);

		public static readonly AxialCoords SouthEast = new AxialCoords(0, 1);

		public static readonly AxialCoords SouthWest = new AxialCoords(-1, 1);

		public static readonly AxialCoords West = new AxialCoords(-1, 0);

		public static readonly AxialCoords NorthWest = new AxialCoords(0, -1);

		public static readonly AxialCoords NorthEast = new AxialCoords(1, -1);

		public static readonly AxialCoords[] DirectionToAxialCoordses = new AxialCoords[] { East, SouthEast, SouthWest, West, NorthWest, NorthEast };

		public int Q;

		public int R;

		public AxialCoords(int q, int r)
		{
			this.Q = q;
			this.R = r;
		}

		public OffsetCoords ToOffsetCoords()
		{
			return new OffsetCoords(this.Q + (this.R - (this.R & 1)) / 2, this.R);
		}

		public static AxialCoords operator +(AxialCoords left, AxialCoords right)
		{
			return new AxialCoords(left.Q + right.Q, left.R + right.R);
		}

		public static bool operator ==(AxialCoords left, AxialCoords right)
		{
			return left.Q == right.Q && left.R == right.R;
		}

		public static bool operator !=(AxialCoords left, AxialCoords right)
		{
			return !(left == right);
		}

		public bool Equals(AxialCoords other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is AxialCoords other && this == other;
		}

		public override int GetHashCode()
		{
			return (this.Q * 397) ^ this.R;
		}

		public override string ToString()
		{
			return "(" + this.Q + ", " + this.R + ")";
		}
	}
}
