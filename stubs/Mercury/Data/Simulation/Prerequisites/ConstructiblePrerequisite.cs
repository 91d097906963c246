// Stand-in for the game's data ConstructiblePrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct ConstructiblePrerequisite
	{
		public class ConstraintPrerequisite
		{
			public Cyrotor.StaticString Name;
			public bool Inverted;
		}

		public enum TypeConstraint
		{
			None = 0,
			ByName = 1,
		}

		[System.Flags]
		public enum BuyoutConstraint
		{
			None = 0,
			MoneyPurchase = 1 << 0,
			NoMoneyPurchase = 1 << 1,
			PopulationPurchase = 1 << 2,
			NoPopulationPurchase = 1 << 3,
			InfluencePurchase = 1 << 4,
			InfluenceOnlyPurchase = 1 << 5,
		}

		public enum AvailabilityConstraint
		{
			None = 0,
			NoMatter = 1,
			IfNoneAvailableFail = 2,
			IfAnyAvailableFail = 3,
		}

		public enum SourceType
		{
			None = 0,
			PlacementCursor = 1,
			QueuePosition = 2,
			ConstructiblesList = 3,
		}

		public AvailabilityConstraint ConstructibleAvailabilityConstraint;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.ConstructiblePrerequisite.BuyoutConstraint ConstructibleBuyoutConstraint;
		public SourceType ConstructibleSourceType;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.ConstructiblePrerequisite.ConstraintPrerequisite[] ConstructibleStringConstraints;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.ConstructiblePrerequisite.TypeConstraint ConstructibleTypeConstraint;
		public bool Inverted;
	}
}
