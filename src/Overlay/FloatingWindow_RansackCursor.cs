/*
 * Floating overlay window that adds nothing to its FloatingWindow base.
 */
using Cyrotor.Framework.Overlay;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_RansackCursor : FloatingWindow
	{
	}
}
