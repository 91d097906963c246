// Stand-in for the game's data SettlementPropertyPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct SettlementPropertyPrerequisite
	{
		public enum Properties
		{
			None = 0,
			GrowthNet = 1,
			ProductionNet = 2,
			MoneyNet = 3,
			ScienceNet = 4,
			StabilityNet = 5,
			Population = 6,
			AmountOfCityDistricts = 7,
			AmountOfCampDistricts = 8,
			AmountOfReligionDistricts = 9,
			SettlementStatus = 10,
			AmountOfConstructions = 11,
		}

		public Cyrotor.Mercury.Data.Simulation.Prerequisites.PropertyOperator Operator;
		public Properties Property;
		public Cyrotor.FixedPoint Value;
	}
}
