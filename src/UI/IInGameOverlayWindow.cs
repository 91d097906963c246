/*
 * Receives whether any full-screen window is currently visible.
 */
namespace Cyrotor.Mercury.UI
{
	public interface IInGameOverlayWindow
	{
		void NotifyFullScreenVisible(bool anyFullscreenVisible);
	}
}
