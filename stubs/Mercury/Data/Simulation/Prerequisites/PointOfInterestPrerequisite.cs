// Stand-in for the game's data PointOfInterestPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct PointOfInterestPrerequisite
	{
		public enum POIConstraint
		{
			None = 0,
			RequireSomeOfThem = 1,
			RequireAllStrategics = 2,
			RequireAllLuxuries = 3,
			OneOf = 4,
		}

		public POIConstraint Constraint;
		public Cyrotor.StaticString[] PointOfInterestNames;
	}
}
