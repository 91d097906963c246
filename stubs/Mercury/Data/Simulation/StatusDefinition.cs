// Stand-in for the game's data StatusDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class StatusDefinition : OdinDatatableElement
	{
		public Cyrotor.Framework.DatatableElementReference Category;
	}
}
