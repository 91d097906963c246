// Stand-in for the game's data SettlementStatusPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct SettlementStatusPrerequisite
	{
		public enum StatusConstraint
		{
			None = 0,
		}

		public StatusConstraint CampConstraint;

		public StatusConstraint CityConstraint;
	}
}
