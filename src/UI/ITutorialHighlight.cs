/*
 * Contract for a tutorial highlight with a settable prefab GUID and layer identifier. It attaches
 * to a UI component at a target index, is refreshed from a definition and repositioned, and is
 * shown or hidden, with a CanBeShown query and a combined visibility update.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public interface ITutorialHighlight
	{
		Guid PrefabGuid { get; set; }

		UIComponent Target { get; }

		int TargetIndex { get; }

		int LayerIdentifierSelf { get; set; }

		bool Shown { get; }

		void AttachTo(UIComponent component, int uiTargetIndex);

		void Detach();

		void Refresh(TutorialHighlightDefinition definition);

		void UpdatePosition();

		bool CanBeShown();

		void Show(bool instant);

		void Hide(bool instant);

		void UpdateVisibility(bool visible, bool instant);
	}
}
