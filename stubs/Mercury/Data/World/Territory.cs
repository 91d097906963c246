// Stand-in for the game's data Territory: the tiles of one territory and its continent.
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Data.World
{
	public class Territory
	{
		public OffsetCoords[] Positions;

		public byte ContinentIndex;

		public bool IsOcean;

		public int BiomeIndex;
	}
}
