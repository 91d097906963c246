// Stand-in for the game's two-component hexagon coordinates (column, row), interchangeable with a world position.
namespace Cyrotor.Mercury
{
	public struct HexCoords2
	{
		public int Column;

		public int Row;

		public HexCoords2(int column, int row)
		{
			this.Column = column;
			this.Row = row;
		}

		public static implicit operator HexCoords2(WorldPosition worldPosition)
		{
			return new HexCoords2(worldPosition.Column, worldPosition.Row);
		}

		public static implicit operator WorldPosition(HexCoords2 coords)
		{
			return new WorldPosition(coords.Row, coords.Column);
		}

		public override string ToString()
		{
			return string.Format("({0}, {1})", this.Column, this.Row);
		}
	}
}
