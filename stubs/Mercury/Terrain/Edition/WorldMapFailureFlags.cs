// Stand-in for the terrain editor's failure flags of a map, as bits of an int.
namespace Cyrotor.Mercury.Terrain.Edition
{
	public static class WorldMapFailureFlags
	{
		public const int None = 0;
		public const int TooFewPlayers = 1;
	}
}
