// Stand-in for the game's data HelpLayerHighlightDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.HelpLayer
{
	public class HelpLayerHighlightDefinition : OdinDatatableElement, IPrefabReferenced
	{
		public dynamic Prefab;
	}
}
