// Stand-in for the game's data AffinityPrerequisites.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct AffinityPrerequisites
	{
		public enum Affinity
		{
			None = 0,
			Builder = 1,
			Cultural = 2,
			Expansionist = 3,
			Farmer = 4,
			Merchant = 5,
			Scientist = 6,
			Militarist = 7,
		}

		public enum AffinityState
		{
			None = 0,
			WantOn = 1,
			OnWithCd = 2,
			OnWithNoCD = 3,
		}

		public enum Availability
		{
			None = 0,
			Available = 1,
			Unavailable = 2,
		}

		public bool AtLeastOneTradeForwarded;
		public bool IsFarmerGaugeCharging;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.AffinityPrerequisites.Availability PopulationStealAvailability;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.AffinityPrerequisites.Affinity RequieredAffinity;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.AffinityPrerequisites.AffinityState ScienceModeState;
	}
}
