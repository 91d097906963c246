// Stand-in for the game's simulation type ReachableResults: the tiles a reachable-tiles request found.
namespace Cyrotor.Mercury.Simulation
{
	public partial struct ReachableResults
	{
		public int NumberOfTiles;

		public int[] ReachableTileIndexes;

		public void Clear()
		{
			this.NumberOfTiles = 0;
		}
	}
}
