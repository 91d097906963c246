// Stand-in for the game's data EmpirePropertyPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct EmpirePropertyPrerequisite
	{
		public enum Properties
		{
			None = 0,
			FameStock = 1,
			KnowledgeStock = 2,
			MoneyStock = 3,
			NumberOfCitizens = 4,
			Stability = 5,
			CivicPointGaugeCharging = 6,
			CapitalCityExists = 7,
			NumberOfErasStars = 8,
			StrategicResources = 9,
			LuxuryResources = 10,
			CatchUpScore = 11,
			NumberOfBarbarianArmies = 12,
			NumberOfBarbarianCities = 13,
			NextCivilisationChoiceState = 14,
			NumberOfPeacefulLesserEmpireArmies = 15,
			NumberOfViolentLesserEmpireArmies = 16,
			NumberOfLesserEmpireSpawnPoints = 17,
			NumberOfHolySite = 18,
			NumberOfUnfinishedRansack = 19,
			NumberOfFinishedRansack = 20,
			NumberOfEmpireWithDiplomaticRelation = 21,
			NumberOfEmpireAtWar = 22,
			NumberOfArmy = 23,
			CanEmbarkUnit = 24,
			TurnIndex = 25,
			NumberOfCancelableScientistAffinity = 26,
			CanAssimilateSettlement = 27,
			InfluenceStock = 28,
			FoundedOneCity = 29,
			GetAvailableNumberOfCityFromCityCap = 30,
			BattleFought = 31,
		}

		public Cyrotor.Mercury.Data.Simulation.Prerequisites.PropertyOperator Operator;
		public Properties Property;
		public Cyrotor.FixedPoint Value;
	}
}
