// Stand-in for the game's data CompetitiveDeedDefinition_PerTechnology.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class CompetitiveDeedDefinition_PerTechnology : CompetitiveDeedDefinition
	{
		public Cyrotor.Framework.DatatableElementReference[] ElementReferences = new Cyrotor.Framework.DatatableElementReference[0];
	}
}
