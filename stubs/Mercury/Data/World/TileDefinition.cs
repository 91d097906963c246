// Stand-in for the game's data TileDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.World
{
	public class TileDefinition : OdinDatatableElement
	{
		public Cyrotor.Framework.DatatableElementReference[] ExploitationDescriptorReferences = new Cyrotor.Framework.DatatableElementReference[0];
	}
}
