// Stand-in for the framework's movable overlay window.
namespace Cyrotor.Framework.Overlay
{
	public class FloatingWindow : PopupWindow
	{
		public void ShowWindow(bool visible, params object[] parameters)
		{
			this.SetVisible(visible);
		}
	}
}
