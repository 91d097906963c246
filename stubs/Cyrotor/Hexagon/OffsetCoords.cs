// Stand-in for the framework's offset (column, row) hexagon coordinates.
using System;

namespace Cyrotor.Hexagon
{
	[Serializable]
	public struct OffsetCoords : IEquatable<OffsetCoords>
	{
		public int Column;

		public int Row;

		public OffsetCoords(int column, int row)
		{
			this.Column = column;
			this.Row = row;
		}

		public OffsetCoords GetCycled(int width)
		{
			int column = this.Column % width;
			if (column < 0)
			{
				column += width;
			}
			return new OffsetCoords(column, this.Row);
		}

		public OffsetCoords GetCycled(int width, int height)
		{
			OffsetCoords cycled = this.GetCycled(width);
			int row = cycled.Row % height;
			if (row < 0)
			{
				row += height;
			}
			return new OffsetCoords(cycled.Column, row);
		}

		public int ToBufferIndex(int width)
		{
			return this.Row * width + this.Column;
		}

		public OffsetCoords GetNeighbour(Direction direction)
		{
			AxialCoords axial = this.ToAxialCoords() + AxialCoords.DirectionToAxialCoordses[(int)direction % 6];
			return axial.ToOffsetCoords();
		}

		public AxialCoords ToAxialCoords()
		{
			return new AxialCoords(this.Column - (this.Row - (this.Row & 1)) / 2, this.Row);
		}

		public static bool operator ==(OffsetCoords left, OffsetCoords right)
		{
			return left.Column == right.Column && left.Row == right.Row;
		}

		public static bool operator !=(OffsetCoords left, OffsetCoords right)
		{
			return !(left == right);
		}

		public bool Equals(OffsetCoords other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is OffsetCoords other && this == other;
		}

		public override int GetHashCode()
		{
			return (this.Column * 397) ^ this.Row;
		}

		public override string ToString()
		{
			return "(" + this.Column + ", " + this.Row + ")";
		}
	}
}
