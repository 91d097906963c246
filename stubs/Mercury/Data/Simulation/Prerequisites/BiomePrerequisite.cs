// Stand-in for the game's data BiomePrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct BiomePrerequisite
	{
		public enum BiomeConstraint
		{
			None = 0,
		}

		public BiomeConstraint Constraint;

		public Cyrotor.StaticString BiomeName;
	}
}
