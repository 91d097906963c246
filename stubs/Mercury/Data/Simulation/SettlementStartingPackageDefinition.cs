// Stand-in for the game's data SettlementStartingPackageDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SettlementStartingPackageDefinition : OdinDatatableElement
	{
		public Cyrotor.Framework.DatatableElementReference[] Improvements;
		public Cyrotor.FixedPoint StartingIndustry;
		public Cyrotor.FixedPoint StartingPopulation;
	}
}
