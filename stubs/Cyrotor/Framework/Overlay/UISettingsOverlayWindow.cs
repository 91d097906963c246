// Stand-in for the framework's overlay window for interface settings.
namespace Cyrotor.Framework.Overlay
{
	public class UISettingsOverlayWindow : FloatingWindow
	{
	}
}
