/*
 * Shows the local wall-clock time in a panel label, formatted from the UI settings. Bind
 * subscribes to clock setting changes and applies the settings at once; Unbind unsubscribes. Load
 * clears the culture and format, so the panel is not ready to show until UpdateConfiguration has
 * run. Each update compares the short time text with the stored date and marks the panel dirty
 * when it changes, and Refresh then formats the stored date.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using System.Globalization;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class TimeClockPanel : UIPanel
	{
		[SerializeField]
		private UILabel label;

		private DateTime date;

		private CultureInfo cultureInfo;

		private string timeFormat;

		private IUISettingsService uiSettingsService;

		/// <summary>
		/// Without a settings service the clock is shown and a warning logged.
		/// </summary>
		public bool ShouldShowClock()
		{
			if (uiSettingsService == null)
			{
				Diagnostics.LogWarning("[TimeClockPanel] No IUISettingsService found, show clock by default.");
				return true;
			}
			return uiSettingsService.ShowClock;
		}

		public void Bind()
		{
			uiSettingsService = SettingUtils.SettingService;
			if (uiSettingsService != null)
			{
				uiSettingsService.ClockSettingsChange += UpdateConfiguration;
			}
			UpdateConfiguration();
		}

		public void Unbind()
		{
			if (uiSettingsService != null)
			{
				uiSettingsService.ClockSettingsChange -= UpdateConfiguration;
			}
		}

		protected override void Load()
		{
			base.Load();
			// Reset so IsReadyForShowing stays false until Bind runs UpdateConfiguration.
			cultureInfo = null;
			timeFormat = string.Empty;
		}

		protected override void Unload()
		{
			base.Unload();
		}

		protected override bool IsReadyForShowing()
		{
			return base.IsReadyForShowing() && cultureInfo != null && !string.IsNullOrEmpty(timeFormat);
		}

		protected override void Refresh()
		{
			base.Refresh();
			label.Text = GetFormattedDate();
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			if (Loaded && Application.isPlaying)
			{
				DateTime now = DateTime.Now;
				// Comparing short time strings dirties the panel when the short time text changes,
				// not on every frame.
				if (now.ToShortTimeString() != date.ToShortTimeString())
				{
					date = now;
					Dirtyfy();
				}
			}
		}

		private void UpdateConfiguration()
		{
			// Starts from the current culture and the standard short-time pattern "t", which stay
			// in use when there is no settings service.
			cultureInfo = CultureInfo.CurrentCulture;
			timeFormat = "t";
			if (uiSettingsService != null)
			{
				UIManager.HourClockFormat clockFormat = uiSettingsService.ClockFormat;
				string id = $"%UIClockFormat{clockFormat}";
				// Example: ClockFormat H24 builds the key %UIClockFormatH24 and passes "HH:mm" to
				// Translate as the default pattern; H12 passes "hh:mm tt".
				timeFormat = id.StartLocalize().Translate(GetDefaultTimeFormat(clockFormat));
				string language = uiSettingsService.Language;
				try
				{
					cultureInfo = new CultureInfo(language);
				}
				catch (CultureNotFoundException)
				{
					// An unknown language keeps the current culture set above.
					Diagnostics.LogError($"[TimeClockPanel] Culture '{language}' is invalid. Use local culture '{cultureInfo.Name}' instead.");
				}
			}
			// Visibility follows ShowClock, defaulting to shown when there is no service.
			UpdateVisibility(uiSettingsService?.ShowClock ?? true, false);
			Dirtyfy();
		}

		private string GetFormattedDate()
		{
			return date.ToString(timeFormat, cultureInfo);
		}

		/// <summary>
		/// Unhandled formats are logged and use the 24-hour pattern.
		/// </summary>
		private string GetDefaultTimeFormat(UIManager.HourClockFormat hourClockFormat)
		{
			switch (hourClockFormat)
			{
			case UIManager.HourClockFormat.H12:
				return "hh:mm tt";
			case UIManager.HourClockFormat.H24:
				return "HH:mm";
			default:
				Diagnostics.LogError($"[TimeClockPanel] Unhandled time format '{hourClockFormat}'");
				return "HH:mm";
			}
		}
	}
}
