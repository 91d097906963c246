/*
 * Static shortcuts to the windows service. Every access resolves IWindowsService again from
 * Services. Controller properties come from the InGameOverlaysGroup. The show, hide and visibility
 * helpers forward to the service, and the generic forms first look up the window by its type. A
 * nested class lists window group names as strings.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.UI.Audio;
using Cyrotor.UI.Windows;
using Cyrotor.Mercury.UI.Windows;

namespace Cyrotor.Mercury.UI.Helpers
{
	public static class WindowsUtils
	{
		#region Windows Services
		/// <summary>
		/// Expression-bodied, so the lookup runs on every access and uses whatever service Services
		/// returns at that moment.
		/// </summary>
		public static IWindowsService WindowsService => Services.GetService<IWindowsService>();

		public static IPauseMenuController PauseMenuController
        {
            get
            {
                // Null-conditional access gives a null controller when GetWindowsGroup returns
                // null, and each controller property below behaves the same way. Callers must
                // therefore handle null.
                return WindowsService.GetWindowsGroup<InGameOverlaysGroup>()?.PauseMenuController;
            }
        }

		public static INotificationsController NotificationsController
		{
			get
			{
                return WindowsService.GetWindowsGroup<InGameOverlaysGroup>()?.NotificationsController;
            }
		}

		public static IMandatoriesController MandatoriesController
		{
			get
			{
                return WindowsService.GetWindowsGroup<InGameOverlaysGroup>()?.MandatoriesController;
            }
		}

		public static IIntrusivesController IntrusivesController
		{
			get
			{
                return WindowsService.GetWindowsGroup<InGameOverlaysGroup>()?.IntrusiveController;
            }
		}

		public static IDiplomaticNotificationsController DiplomaticNotificationsController
		{
			get
			{
                return WindowsService.GetWindowsGroup<InGameOverlaysGroup>()?.DiplomaticNotificationsController;
            }
		}
		#endregion

		#region Windows Utils Methods
		// Get Window.
		public static T GetWindow<T>() where T : UIWindow
		{
			return WindowsService.GetWindow<T>();
		}

		// Show Window.
		public static void ShowWindow(UIWindow window, bool instant = false)
		{
			WindowsService.ShowWindow(window, instant);
		}
		public static void ShowWindow<T>(bool instant = false) where T : UIWindow
		{
			// The generic overloads look the window up by type, then make the same service call as
			// the instance overloads.
			T window = GetWindow<T>();
			WindowsService.ShowWindow(window, instant);
		}

		// Hide Window
		public static void HideWindow(UIWindow window, bool instant = false)
		{
			WindowsService.HideWindow(window, instant);
		}
		public static void HideWindow<T>(bool instant = false) where T : UIWindow
		{
			T window = GetWindow<T>();
			WindowsService.HideWindow(window, instant);
		}

		// Update Window Visibility
		public static void UpdateWindowVisibility<T>(bool visible, bool instant = false) where T : UIWindow
		{
			T window = GetWindow<T>();
			WindowsService.UpdateWindowVisibility(window, visible, instant);
		}
		public static void UpdateWindowVisibility(UIWindow window, bool visible, bool instant = false)
		{
			WindowsService.UpdateWindowVisibility(window, visible, instant);
		}
		#endregion

		/// <summary>
		/// Window group names as static readonly strings. Unlike const values, they are read at run
		/// time rather than copied into calling code.
		/// </summary>
		public static class WindowsGroupNames
		{
			public static readonly string OutGameScreens = "OutGameScreens";
			public static readonly string InGameBackground = "InGameBackground";
			public static readonly string InGamePins = "InGamePins";
			public static readonly string InGameSelection = "InGameSelection";
			public static readonly string InGameHUD = "InGameHUD";
			public static readonly string InGameFullscreen = "InGameFullscreen";
			public static readonly string InGameOverlays = "InGameOverlays";
			public static readonly string SystemFullscreen = "SystemFullscreen";
			public static readonly string SystemOverlays = "SystemOverlays";
		}
	}
}
