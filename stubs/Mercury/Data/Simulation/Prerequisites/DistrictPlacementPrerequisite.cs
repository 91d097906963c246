// Stand-in for the game's data DistrictPlacementPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct DistrictPlacementPrerequisite
	{
		public enum SynergyConstraint
		{
			None = 0,
			AllMustPass = 1,
			SynergyRequired = 2,
			NoSynergyRequired = 3,
		}

		public SynergyConstraint SynergyVisibilityConstraint;
	}
}
