// Stand-in for the game's data ResourceDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class ResourceDefinition : OdinDatatableElement
	{
		public Cyrotor.Mercury.Data.Simulation.EraDefinition EraDefinition;
		public Cyrotor.Mercury.Data.Simulation.ResourceType ResourceType;

		public int EraOfApparition;
		public Cyrotor.Framework.DatatableElementReference EraReference;
	}
}
