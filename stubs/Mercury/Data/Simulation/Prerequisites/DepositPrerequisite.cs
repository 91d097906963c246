// Stand-in for the game's data DepositPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct DepositPrerequisite
	{
		public enum ExploitationConstraint
		{
			None = 0,
			Any = 1,
			NotExploited = 2,
			Exploited = 3,
		}

		public enum OwnershipConstraint
		{
			None = 0,
			Any = 1,
			Ours = 2,
			OtherMajor = 3,
			OtherNonMajor = 4,
		}

		public enum VisibilityConstraint
		{
			None = 0,
			AllMustPass = 1,
			AtLeastOneOfType = 2,
		}

		public ExploitationConstraint DepositExploitationConstraint;
		public OwnershipConstraint DepositOwnershipConstraint;
		public VisibilityConstraint DepositVisibilityConstraint;
		public Cyrotor.Mercury.Data.Simulation.ResourceType[] ResourceTypes;
	}
}
