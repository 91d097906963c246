// Stand-in for the game's data PopulationAssignmentPolicyDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class PopulationAssignmentPolicyDefinition : OdinDatatableElement
	{
		public System.Array WorkplaceTypes;
	}
}
