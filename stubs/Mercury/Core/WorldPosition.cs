// Stand-in for the game's tile position on the world map (row and column on a grid whose size is set by SetWorldSize).
namespace Cyrotor.Mercury
{
	using System;

	public partial struct WorldPosition : IEquatable<WorldPosition>
	{
		public static readonly WorldPosition Invalid = new WorldPosition(-1, -1);

		public static int WorldWidth;

		public static int WorldHeight;

		private static bool useMapCycling;

		public short Row;

		public short Column;

		public WorldPosition(int row, int column)
		{
			this.Row = (short)row;
			this.Column = (short)column;
		}

		public WorldPosition(int tileIndex)
		{
			if (tileIndex < 0 || WorldPosition.WorldWidth <= 0)
			{
				this.Row = -1;
				this.Column = -1;
			}
			else
			{
				this.Row = (short)(tileIndex / WorldPosition.WorldWidth);
				this.Column = (short)(tileIndex % WorldPosition.WorldWidth);
			}
		}

		public bool IsValid
		{
			get
			{
				return this.Row >= 0 && this.Column >= 0;
			}
		}

		public static void SetWorldSize(int width, int height)
		{
			WorldPosition.WorldWidth = width;
			WorldPosition.WorldHeight = height;
		}

		public static void SetWorldSize(int width, int height, bool useMapCycling)
		{
			WorldPosition.SetWorldSize(width, height);
			WorldPosition.useMapCycling = useMapCycling;
		}

		public static bool IsWorldPositionValid(WorldPosition position)
		{
			return position.IsValid && (WorldPosition.WorldWidth <= 0 || (position.Column < WorldPosition.WorldWidth && position.Row < WorldPosition.WorldHeight));
		}

		public bool IsWorldPositionValid()
		{
			return WorldPosition.IsWorldPositionValid(this);
		}

		public int GetDistance(WorldPosition other)
		{
			int dq = (this.Column - (this.Row - (this.Row & 1)) / 2) - (other.Column - (other.Row - (other.Row & 1)) / 2);
			int dr = this.Row - other.Row;
			return (Math.Abs(dq) + Math.Abs(dr) + Math.Abs(dq + dr)) / 2;
		}

		public static int RowFromTileIndex(int tileIndex)
		{
			return WorldPosition.WorldWidth > 0 ? tileIndex / WorldPosition.WorldWidth : -1;
		}

		public static int ColumnFromTileIndex(int tileIndex)
		{
			return WorldPosition.WorldWidth > 0 ? tileIndex % WorldPosition.WorldWidth : -1;
		}

		public int ToTileIndex()
		{
			return this.IsValid ? this.Row * WorldPosition.WorldWidth + this.Column : -1;
		}

		public static bool operator ==(WorldPosition left, WorldPosition right)
		{
			return left.Row == right.Row && left.Column == right.Column;
		}

		public static bool operator !=(WorldPosition left, WorldPosition right)
		{
			return !(left == right);
		}

		public bool Equals(WorldPosition other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is WorldPosition other && this == other;
		}

		public override int GetHashCode()
		{
			return (this.Row << 16) ^ (ushort)this.Column;
		}

		public override string ToString()
		{
			return "(" + this.Row + ", " + this.Column + ")";
		}
	}
}
