/*
 * Floating window with an empty client area; it draws no content of its own.
 */
using Cyrotor.Framework.Overlay;

namespace Cyrotor.Mercury.Overlay;

public class FloatingWindow_OrderStatistics : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
{
	protected override void OnDrawWindowClientArea(int instanceId)
	{
	}
}
