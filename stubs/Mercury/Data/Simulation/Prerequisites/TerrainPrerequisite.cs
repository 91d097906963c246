// Stand-in for the game's data TerrainPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct TerrainPrerequisite
	{
		public enum TerrainConstraint
		{
			None = 0,
		}

		public TerrainConstraint Constraint;

		public Cyrotor.StaticString[] TerrainTypes;
	}
}
