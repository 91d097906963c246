// Stand-in for the game's data RepeatableDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class RepeatableDefinition : ConstructibleDefinition
	{
		public Cyrotor.Framework.DatatableElementReference AdditionalCostRpnReference;
	}
}
