// Stand-in for the game's data RepeatableDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class RepeatableDefinition : DatatableElement
	{
		public Cyrotor.Framework.DatatableElementReference AdditionalCostRpnReference;
	}
}
