// Stand-in for the game's data HelpLayerHighlightDefinition.
using Cyrotor.Framework;
using Cyrotor.UI;

namespace Cyrotor.Mercury.Data.HelpLayer
{
	public class HelpLayerHighlightDefinition : OdinDatatableElement, IPrefabReferenced
	{
		public Framework.Guid PrefabGuid
		{
			get
			{
				return this.Prefab.Guid;
			}
		}

		public PrefabReference Prefab { get; set; } = new PrefabReference();
	}
}
