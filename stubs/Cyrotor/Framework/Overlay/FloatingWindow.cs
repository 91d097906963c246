// Stand-in for the framework's movable overlay window.
namespace Cyrotor.Framework.Overlay
{
	public class FloatingWindow : PopupWindow
	{
	}
}
