// Stand-in for the game's data CompetitiveDeedDefinition_PerRepeatable.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class CompetitiveDeedDefinition_PerRepeatable : CompetitiveDeedDefinition
	{
		public Cyrotor.Framework.DatatableElementReference[] ElementReferences = new Cyrotor.Framework.DatatableElementReference[0];
	}
}
