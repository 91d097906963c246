/*
 * Floating overlay window with adjustable height, adding nothing to its base.
 */
using Cyrotor.Framework.Overlay;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_ReligionUtils : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
	}
}
