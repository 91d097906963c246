/*
 * Wraps the UI settings service and the input-type detection service for static use.
 * InitializeStatics fetches both from the service locator, and ReleaseStatics clears them. Before
 * initialization or after release, the getters return their defaults, the setter only logs an
 * error, and callback registration does nothing. Callbacks attach to whichever service instance is
 * current at that moment. Unsubscribe before ReleaseStatics, otherwise the handler stays on the
 * old service.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Framework.Input;

namespace Cyrotor.Mercury.UI.Helpers
{
	public static class SettingUtils
	{
		/// <summary>
		/// Assigned only in InitializeStatics and cleared in ReleaseStatics.
		/// </summary>
		private static IUISettingsService settingService;

		private static IDetectInputTypeService detectInputTypeService;

		public static IUISettingsService SettingService => settingService;

		public static bool ActivateDragDropMovementByClick
		{
			get
			{
				// A gamepad as the detected input type forces click movement on and overrides the
				// stored setting.
				if (detectInputTypeService != null && detectInputTypeService.GetLastInputType() == InputType.Gamepad)
				{
					return true;
				}
				// With no settings service, click movement defaults to on.
				return settingService?.ActivateDragDropMovementByClick ?? true;
			}
		}
		public static bool ActivateNotificationAutoFocus
		{
			// With no settings service, auto-focus reads as off.
			get { return settingService?.ActivateNotificationAutoFocus ?? false; }
			set
			{
				if (settingService == null)
				{
					Diagnostics.LogError("ActivateNotificationAutoFocus cannot be changed as there's no IUISettingsService");
					return;
				}
				settingService.ActivateNotificationAutoFocus = value;
			}
		}

		/// <summary>
		/// Calling this again replaces both references with whatever the service locator returns
		/// now, and either reference can end up null.
		/// </summary>
		public static void InitializeStatics()
		{
			settingService = Services.GetService<IUISettingsService>();
			detectInputTypeService = Services.GetService<IDetectInputTypeService>();
		}

		public static void ReleaseStatics()
		{
			settingService = null;
			detectInputTypeService = null;
		}

		/// <summary>
		/// Uses the event's += operator, so adding the same action twice makes it run twice per
		/// change. Each unset call removes one registration.
		/// </summary>
		public static void SetCallbackActivateDragDropMovementByClick(Action action)
		{
			if (settingService != null)
			{
				settingService.ActivateDragDropMovementByClickValueChange += action;
			}
		}

		public static void UnsetCallbackActivateDragDropMovementByClick(Action action)
		{
			if (settingService != null)
			{
				settingService.ActivateDragDropMovementByClickValueChange -= action;
			}
		}
	}
}
