// Stand-in for the game's data RiverPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct RiverPrerequisite
	{
		public enum RiverConstraint
		{
			None = 0,
		}

		public RiverConstraint Constraint;
	}
}
