// Stand-in for the game's data TimelineDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class TimelineDefinition : Cyrotor.Mercury.Data.OdinDatatableElement
	{
		public Cyrotor.Framework.DatatableElementReference[] EraReferences;
	}
}
