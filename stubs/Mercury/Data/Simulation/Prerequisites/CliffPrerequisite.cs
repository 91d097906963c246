// Stand-in for the game's data CliffPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct CliffPrerequisite
	{
		public enum CliffConstraint
		{
			None = 0,
		}

		public CliffConstraint Constraint;
	}
}
