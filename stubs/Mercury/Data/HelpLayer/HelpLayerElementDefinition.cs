// Stand-in for the game's data HelpLayerElementDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.HelpLayer
{
	public class HelpLayerElementDefinition : OdinDatatableElement
	{
		public Cyrotor.Framework.DatatableElementReference Category;
		public string Description;
		public string Instruction;
		public string Title;
		public Cyrotor.UI.UITarget[] UITargets;
	}
}
