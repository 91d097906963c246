// Stand-in for the game's data ReligionPropertyPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct ReligionPropertyPrerequisite
	{
		public enum Properties
		{
			None = 0,
			Faith = 1,
			FollowerCount = 2,
			NumberOfPickableReligion = 3,
			HolySiteCount = 4,
			AreReligionPrivilegesOwnedByLocalEmpire = 5,
		}

		public Cyrotor.Mercury.Data.Simulation.Prerequisites.PropertyOperator Operator;
		public Properties Property;
		public Cyrotor.FixedPoint Value;
	}
}
