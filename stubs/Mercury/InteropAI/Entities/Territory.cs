// Stand-in for the game AI's view of a territory.
using Cyrotor.Mercury.Interop.AI.Data;

namespace Cyrotor.Mercury.Interop.AI.Entities
{
	public class Territory
	{
		public struct DistanceToFrontier
		{
			public int Distance;
		}

		public struct Adjacency
		{
			public int TerritoryIndex;
			public TerritoryTransition Transition;
			public DistanceToFrontier[] DistanceToFrontiers;
		}

		public int TerritoryIndex;
		public WorldPosition VisualCenter;
		public WorldPosition[] WorldPositions = new WorldPosition[0];
		public int[] TileIndexes = new int[0];
		public Adjacency[] Adjacencies = new Adjacency[0];
		public Settlement Settlement;
	}
}
