// Stand-in for the game's data NarratorMapEntry.
namespace Cyrotor.Mercury.Data.Simulation
{
	public struct NarratorMapEntry
	{
		public Cyrotor.StaticString Key;
		public Cyrotor.StaticString TableElementName;
		public int TileIndex;
	}
}
