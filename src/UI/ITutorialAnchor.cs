/*
 * Notified when tutorial text is attached to or detached from an anchor component.
 */
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public interface ITutorialAnchor
	{
		void OnTextAttached(UIComponent anchor);

		void OnTextDetached(UIComponent anchor);
	}
}
