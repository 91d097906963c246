/*
 * Builds the interface settings page each time it begins to show and removes every row when hiding
 * ends, so each opening starts from the current values of the UI settings service. PostLoad only
 * waits for the UI settings and localization services. The slider rows convert between service
 * units and display units. Changing the language stores the choice and shows a one-button notice
 * saying a restart applies it.
 */
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Terrain;

namespace Cyrotor.Mercury.UI
{
	public class InterfaceSettingsGroup : SettingsPanel
	{
		public static readonly string CategoryName = "UI";

		public static StaticString Language = new StaticString("Language");

		public static StaticString DisplayVideoSubtitles = new StaticString("DisplayVideoSubtitles");

		public static StaticString DisplayNarratorSubtitles = new StaticString("DisplayNarratorSubtitles");

		public static StaticString DisplayAvatarSubtitles = new StaticString("DisplayAvatarSubtitles");

		public static StaticString ShowClock = new StaticString("ShowClock");

		public static StaticString ClockFormat = new StaticString("ClockFormat");

		public static StaticString InterfaceScale = new StaticString("InterfaceScale");

		public static StaticString TooltipDelay = new StaticString("TooltipDelay");

		public static StaticString ShowBattleView = new StaticString("ShowBattleView");

		public static StaticString Stylesheet = new StaticString("Stylesheet");

		public static StaticString AnimateBackgrounds = new StaticString("AnimateBackgrounds");

		public static StaticString BackgroundsContrast = new StaticString("BackgroundsContrast");

		public static StaticString ActivateDragDropMovementByClick = new StaticString("ActivateDragDropMovementByClick");

		public static StaticString ActivateMandatories = new StaticString("ActivateMandatories");

		private IUISettingsService uiSettingsService;

		private ILocalizationService localizationService;

		public override string SettingCategoryName => CategoryName;

		internal override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			yield return Services.DoWaitForBindService<IUISettingsService>(delegate(IUISettingsService service)
			{
				uiSettingsService = service;
			});
			yield return Services.DoWaitForBindService<ILocalizationService>(delegate(ILocalizationService service)
			{
				localizationService = service;
			});
		}

		internal override void PreUnload()
		{
			base.PreUnload();
			uiSettingsService = null;
			localizationService = null;
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// This page has no reset-to-default action, so the inherited button is hidden.
			resetToDefaultButton.UITransform.VisibleSelf = false;
			// The choices are the language codes from FetchAllLanguages, with the stored language
			// preselected.
			AddStringsDropList(Language, uiSettingsService.Language, FetchAllLanguages(), OnLanguageChanged);
			AddToggle(DisplayVideoSubtitles, uiSettingsService.DisplayVideoSubtitles, delegate(bool value)
			{
				uiSettingsService.DisplayVideoSubtitles = value;
			});
			AddToggle(DisplayNarratorSubtitles, uiSettingsService.DisplayNarratorSubtitles, delegate(bool value)
			{
				uiSettingsService.DisplayNarratorSubtitles = value;
			});
			AddToggle(DisplayAvatarSubtitles, uiSettingsService.DisplayAvatarSubtitles, delegate(bool value)
			{
				uiSettingsService.DisplayAvatarSubtitles = value;
			});
			AddToggle(ShowClock, uiSettingsService.ShowClock, delegate(bool value)
			{
				uiSettingsService.ShowClock = value;
			});
			AddEnumDropList(ClockFormat, uiSettingsService.ClockFormat, delegate(object value)
			{
				uiSettingsService.ClockFormat = (UIManager.HourClockFormat)value;
			});
			// The service keeps a fraction, while the slider shows a percentage from 70 to 100 in
			// steps of 5. A stored 0.85 appears as 85, and releasing at 90 stores 0.9.
			AddSlider(InterfaceScale, 70f, 100f, 5f, SettingSlider.ShowText.Percent, uiSettingsService.InterfaceScale * 100f, delegate(float value)
			{
				uiSettingsService.InterfaceScale = value * 0.01f;
			}, updateOnRelease: true);
			// The service keeps seconds, while the slider shows milliseconds from 0 to 500 in
			// steps of 50. A stored 0.25 appears as 250, and releasing at 300 stores 0.3.
			AddSlider(TooltipDelay, 0f, 500f, 50f, SettingSlider.ShowText.Int, uiSettingsService.TooltipDelay * 1000f, delegate(float value)
			{
				uiSettingsService.TooltipDelay = value * 0.001f;
			}, updateOnRelease: true);
			AddToggle(ShowBattleView, uiSettingsService.ShowBattleView, OnShowBattleViewChanged);
			AddToggle(ActivateDragDropMovementByClick, uiSettingsService.ActivateDragDropMovementByClick, delegate(bool value)
			{
				uiSettingsService.ActivateDragDropMovementByClick = value;
			});
			AddToggle(ActivateMandatories, uiSettingsService.ActivateMandatories, delegate(bool value)
			{
				uiSettingsService.ActivateMandatories = value;
			});
		}

		protected override void OnEndHide(bool instant)
		{
			// Rows are removed before the base hide runs, pairing with their creation in
			// OnBeginShow, so the next show builds them again from scratch.
			RemoveAll();
			base.OnEndHide(instant);
		}

		protected override void Refresh()
		{
			base.Refresh();
			// The clock format row is shown only while the clock itself is enabled.
			GetSettingItem(ClockFormat).Visible = uiSettingsService.ShowClock;
		}

		private string[] FetchAllLanguages()
		{
			// Returns one code per definition, in database order; an empty database gives an empty
			// array.
			LanguageDefinition[] values = Databases.GetDatabase<LanguageDefinition>().GetValues();
			string[] languageCodes = new string[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				languageCodes[i] = values[i].LanguageCode;
			}
			return languageCodes;
		}

		private void OnShowBattleViewChanged(bool value)
		{
			uiSettingsService.ShowBattleView = value;
			// Stores the setting, then updates the world map of render context 0 at once. If no
			// world map provider or feedback provider exists, only the stored setting changes.
			IWorldMapProvider instance = RenderContextAccess.GetInstance<IWorldMapProvider>(0);
			instance?.WorldMapFeedbackProvider?.ShowBattles(value);
		}

		private void OnLanguageChanged(object value)
		{
			// The language is stored immediately, but the notice tells the player a restart is
			// needed; its single Ok button has no action.
			uiSettingsService.Language = (string)value;
			MessageModalWindow.ShowMessage(new MessageModalWindow.Message
			{
				Title = "%SystemSettingUIGameRestartToApplyLanguageChangeTitle",
				Description = "%SystemSettingUIGameRestartToApplyLanguageChangeDescription",
				Buttons = new MessageBoxButton.Data[1]
				{
					new MessageBoxButton.Data(MessageBox.Choice.Ok, null, isDismiss: false)
				}
			});
		}
	}
}
