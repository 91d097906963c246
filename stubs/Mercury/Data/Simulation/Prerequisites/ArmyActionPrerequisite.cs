// Stand-in for the game's data ArmyActionPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct ArmyActionPrerequisite
	{
		public enum AvailabilityConstraint
		{
			None = 0,
			NoMatter = 1,
			Availability = 2,
			Unavailability = 3,
		}

		public int ArmyAction;
		public AvailabilityConstraint Constraint;
	}
}
