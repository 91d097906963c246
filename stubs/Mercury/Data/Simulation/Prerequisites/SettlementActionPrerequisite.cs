// Stand-in for the game's data SettlementActionPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct SettlementActionPrerequisite
	{
		public enum AvailabilityConstraint
		{
			None = 0,
			NoMatter = 1,
			Availability = 2,
			Unavailability = 3,
		}

		public AvailabilityConstraint Constraint;
		public int SettlementAction;
	}
}
