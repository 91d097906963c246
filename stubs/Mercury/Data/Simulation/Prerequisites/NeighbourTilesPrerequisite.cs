// Stand-in for the game's data NeighbourTilesPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct NeighbourTilesPrerequisite
	{
		public enum Operators
		{
			None = 0,
		}

		public DistrictPrerequisite DistrictPrerequisite;

		public Operators NeighbourOperator;

		public RiverPrerequisite RiverPrerequisite;

		public TerrainPrerequisite TerrainPrerequisite;
	}
}
