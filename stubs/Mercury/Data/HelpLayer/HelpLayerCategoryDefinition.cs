// Stand-in for the game's data HelpLayerCategoryDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.HelpLayer
{
	public class HelpLayerCategoryDefinition : OdinDatatableElement
	{
		public string DisplayName;
		public Cyrotor.UI.UIGradient HighlightBorderGradient;
		public UnityEngine.Color HighlightFillColor;
		public UnityEngine.Color TextBoxFooterColor;
		public UnityEngine.Color TextColor;
	}
}
