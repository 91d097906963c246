// Stand-in for the game's data ResourceDepositDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.World
{
	public class ResourceDepositDefinition : Cyrotor.Mercury.Data.World.PointOfInterestDefinition
	{
		public Cyrotor.Framework.DatatableElementReference[] ExploitationDescriptorReferences;
		public Cyrotor.Mercury.Data.Simulation.ResourceDefinition ResourceDefinition;
	}
}
