using System.IO;
using System.Linq;
using Cyrotor.Framework;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Menus
{
	[Collection("Game")]
	public class SettingsTests
	{
		private readonly GameFixture game;

		public SettingsTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// Main menu › Settings opens on its first panel; the Audio toggle switches to the audio panel; switching its
		/// unit voices applies the setting to the registry; the Display panel shows its rows with the current display
		/// settings, and its high dynamic range toggle applies; the registry is saved when the game quits and the setting
		/// is read back at the next start.
		/// </summary>
		[Fact]
		public void ASettingChangedInItsPanelIsStoredAndReadBackAtTheNextStart()
		{
			this.game.StartToMainMenu();
			Menus.KeepingRegistryFile(() =>
			{
				SystemSettingsScreen settings = Menus.Window<SystemSettingsScreen>();
				Menus.Click(Menus.Window<MainMenuScreen>(), "systemSettingsButton");
				Assert.True(GameFixture.RunUntil(() => settings.Shown, 5));
				var panels = Menus.Field<System.Collections.Generic.List<SettingsPanel>>(settings, "settingsPanels");
				Assert.Equal(9, panels.Count);
				Assert.True(panels[0].Shown);

				UIToggle[] toggles = Menus.Field<Cyrotor.UI.UITransform>(settings, "settingsPanelTogglesTable").GetComponentsInChildren<UIToggle>();
				AudioSettingsGroup audio = panels.OfType<AudioSettingsGroup>().Single();
				toggles[panels.IndexOf(audio)].Click();
				Assert.True(GameFixture.RunUntil(() => audio.Shown && !panels[0].Shown, 5));
				Assert.Equal("%SystemSettingAudioTitle", Menus.Field<UILabel>(settings, "settingsTitle").Text);

				bool unitVoicesBefore = Services.GetService<IGameplaySettingsService>().ActivateUnitVoices;
				SettingToggle unitVoices = audio.GetSettingItem<SettingToggle>(AudioSettingsGroup.ActivateUnitVoices);
				Menus.Field<UIToggle>(unitVoices, unitVoicesBefore ? "toggleOff" : "toggleOn").Click();
				Assert.Equal(!unitVoicesBefore, Services.GetService<IGameplaySettingsService>().ActivateUnitVoices);
				Assert.Equal(!unitVoicesBefore, Cyrotor.Framework.Application.Registry.GetValue<bool>(Registers.ActivateUnitVoices));

				DisplaySettingsGroup display = panels.OfType<DisplaySettingsGroup>().Single();
				Assert.Empty(Menus.ExceptionsDuring(() =>
				{
					toggles[panels.IndexOf(display)].Click();
					Assert.True(GameFixture.RunUntil(() => display.Shown && !audio.Shown, 5));
				}));
				var displaySettings = Services.GetService<Cyrotor.Framework.Display.IDisplaySettingsService>();
				Assert.Equal(displaySettings.DisplayMode, display.GetSettingItem<SettingDropList>(DisplaySettingsGroup.DisplayMode).SelectedValue);
				Assert.Equal(displaySettings.Resolution, display.GetSettingItem<SettingDropList>(DisplaySettingsGroup.Resolution).SelectedValue);
				Assert.Equal(displaySettings.MaxFrameRate >= 0, display.GetSettingItem(DisplaySettingsGroup.MaxFrameRate).Visible);
				Menus.Field<UIToggle>(display.GetSettingItem<SettingToggle>(DisplaySettingsGroup.HDRPipelineMode), "toggleOn").Click();
				Assert.Equal(1, Services.GetService<IMercuryDisplaySettingsService>().HDRPipelineMode);
				Cyrotor.Framework.Application.Registry.RemoveValue(MercuryDisplaySettingsManager.HDRPipelineModePath);

				InterfaceSettingsGroup ui = panels.OfType<InterfaceSettingsGroup>().Single();
				toggles[panels.IndexOf(ui)].Click();
				Assert.True(GameFixture.RunUntil(() => ui.Shown && !display.Shown, 5));
				SettingToggle movementByClick = ui.GetSettingItem<SettingToggle>(InterfaceSettingsGroup.ActivateDragDropMovementByClick);
				Menus.Field<UIToggle>(movementByClick, "toggleOn").Click();
				Assert.True(Cyrotor.Mercury.UI.Helpers.SettingUtils.ActivateDragDropMovementByClick);
				Menus.Field<UIToggle>(movementByClick, "toggleOff").Click();
				Assert.False(Cyrotor.Mercury.UI.Helpers.SettingUtils.ActivateDragDropMovementByClick);
				Cyrotor.Framework.Application.Registry.RemoveValue(UIManager.Registers.ActivateDragDropMovementByClick);

				Menus.Click(settings, "closeMenuButton");
				Assert.True(GameFixture.RunUntil(() => !settings.Shown && Menus.Window<MainMenuScreen>().Shown, 5));
				Menus.QuitFromMainMenu();
				Assert.Contains(Registers.ActivateUnitVoices, File.ReadAllText(Cyrotor.Framework.Application.RegistryFilePath));

				Cyrotor.Framework.Application.Registry.Clear();
				this.game.StartToMainMenu();
				Assert.Equal(!unitVoicesBefore, Services.GetService<IGameplaySettingsService>().ActivateUnitVoices);
				Cyrotor.Framework.Application.Registry.RemoveValue(Registers.ActivateUnitVoices);
			});
		}
	}
}
