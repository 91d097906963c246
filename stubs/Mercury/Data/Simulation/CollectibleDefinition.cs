// Stand-in for the game's data CollectibleDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class CollectibleDefinition : OdinDatatableElement
	{
		public Cyrotor.Framework.DatatableElementReference Category;
		public bool IsObsolete;
		public Cyrotor.Framework.DatatableElementReference VisualAffinityReference;
	}
}
