// Stand-in for the game AI's view of the world; it holds what the AI (or a test) fills in and starts empty.
using Cyrotor.Mercury.Interop.AI.Entities;

namespace Cyrotor.Mercury.Interop.AI.Data
{
	public static class World
	{
		public static Tile[] Tiles = new Tile[0];

		public static Cyrotor.Mercury.Interop.TileInfo[] TileInfo = new Cyrotor.Mercury.Interop.TileInfo[0];

		public static Territory[] Territories = new Territory[0];

		public static int MainOceanZoneId;
	}
}
