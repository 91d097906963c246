/*
 * Contract for a renderer bound to a UI widget: atom allocation and release, drawing through a
 * primitive drawer, and callbacks for changes to transform position or size, global visibility
 * changes, and validation.
 */
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public interface IUIWidgetRenderer
	{
		void Bind(UIWidget target);

		void Unbind();

		void AllocateAtoms();

		void DeallocateAtoms();

		void Render(UIPrimitiveDrawer drawer);

		void OnUITransformPositionOrSizeChanged(bool positionChanged, bool sizeChanged);

		void OnUITransformVisibleGloballyChanged(bool previouslyVisible, bool currentlyVisible);

		void OnValidate();
	}
}
