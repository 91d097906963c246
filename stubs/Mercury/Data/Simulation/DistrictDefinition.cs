// Stand-in for the game's data DistrictDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class DistrictDefinition : ConstructibleDefinition
	{
		public Cyrotor.Mercury.Data.Simulation.ConstructibleCategory Category;
		public Cyrotor.Mercury.Data.Simulation.ConstructibleType ConstructibleType;
		public Cyrotor.Framework.DatatableElementReference[] OwnDescriptorReferences;
		public string Prototype;
	}
}
