// Stand-in for the game's data StatusDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class StatusDefinition : DatatableElement
	{
		public Cyrotor.Framework.DatatableElementReference Category;
	}
}
