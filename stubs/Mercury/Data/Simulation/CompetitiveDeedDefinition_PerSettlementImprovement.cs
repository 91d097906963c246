// Stand-in for the game's data CompetitiveDeedDefinition_PerSettlementImprovement.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class CompetitiveDeedDefinition_PerSettlementImprovement : CompetitiveDeedDefinition
	{
		public Cyrotor.Framework.DatatableElementReference[] ElementReferences = new Cyrotor.Framework.DatatableElementReference[0];
	}
}
