using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI.Windows
{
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
