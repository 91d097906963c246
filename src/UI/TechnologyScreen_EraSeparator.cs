/*
 * Holds the two labels shown on either side of an era boundary, with no behaviour.
 */
using Cyrotor.UI;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI
{
	public class TechnologyScreen_EraSeparator : UIComponent
	{
		public UILabel LeftEraLabel;
		public UILabel RightEraLabel;
	}
}
