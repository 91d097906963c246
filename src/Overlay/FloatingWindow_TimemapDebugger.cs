/*
 * Declares an overlay floating window with an adjustable height and no members of its own.
 */
using Cyrotor.Framework.Overlay;

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_TimemapDebugger : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    { }
}
