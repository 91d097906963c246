using Cyrotor.Framework;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI.Windows
{
	/// <summary>
	/// Extends the base UI window service with in-game pause, fullscreen and help layer state.
	/// </summary>
	public interface IWindowsService : IUIWindowsService, IService
	{
		bool AnyInGameFullScreenOpened { get; }

		bool IsGamePaused { get; }

		bool IsHelpLayerScreenOpened { get; }

		/// <summary>
		/// Looks up a window group by type; T must derive from WindowsGroup.
		/// </summary>
		T GetWindowsGroup<T>() where T : WindowsGroup;
	}

	/// <summary>
	/// Shows and hides windows through the windows service, for the callers that name the
	/// instant flag "immediate".
	/// </summary>
	public static class WindowsServiceExtensions
	{
		/// <summary>
		/// Shows the window, at once when immediate.
		/// </summary>
		public static void ShowWindow(this IWindowsService windowsService, UIWindow window, bool immediate)
		{
			windowsService.ShowWindow(window, instant: immediate);
		}

		/// <summary>
		/// Hides the window, at once when immediate.
		/// </summary>
		public static void HideWindow(this IWindowsService windowsService, UIWindow window, bool immediate)
		{
			windowsService.HideWindow(window, instant: immediate);
		}
	}
}
