/*
 * Contract for a help-layer highlight that is prefab-referenced. It attaches to a target UI
 * component together with its screen, element and category definitions and a text box, and it
 * detaches, repositions, shows and hides.
 */
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public interface IHelpLayerHighlight : IPrefabReferenced
	{
		UIComponent Target { get; }

		bool Shown { get; }

		void AttachTo(HelpLayerScreen helpLayerScreen, ref UITarget uiTarget, UIComponent target, HelpLayerElementDefinition definition, HelpLayerScreen_TextBox textBox, HelpLayerCategoryDefinition categoryDefinition);

		void Detach();

		void UpdatePosition();

		void Show(bool instant);

		void Hide(bool instant);
	}
}
