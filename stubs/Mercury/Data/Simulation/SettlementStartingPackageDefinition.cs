// Stand-in for the game's data SettlementStartingPackageDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SettlementStartingPackageDefinition : OdinDatatableElement
	{
		public dynamic Improvements;
		public dynamic StartingIndustry;
		public dynamic StartingPopulation;
	}
}
