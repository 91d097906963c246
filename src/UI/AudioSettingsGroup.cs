/*
 * Builds the audio options panel: a master on/off toggle, five volume sliders, and toggles or
 * lists for focus muting, music interval, headphone mode, speaker layout and unit voices. Each
 * control writes straight to the audio options service, except unit voices, which goes to the
 * gameplay settings service. PostLoad binds both services one after the other, and the panel
 * expects both to be bound before it is shown. Volumes are stored as 0–1 fractions and displayed
 * as 0–100 percent. Refresh hides every other row while master audio is off.
 */
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Game;
using Cyrotor.Wwise.Audio;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class AudioSettingsGroup : SettingsPanel
	{
		public static StaticString MasterEnabled = new StaticString("MasterEnabled");

		public static StaticString MasterVolume = new StaticString("MasterVolume");

		public static StaticString MusicVolume = new StaticString("MusicVolume");

		public static StaticString SFXVolume = new StaticString("SFXVolume");

		public static StaticString GUIVolume = new StaticString("GUIVolume");

		public static StaticString VoiceVolume = new StaticString("VoiceVolume");

		public static StaticString MuteWhenLostFocus = new StaticString("MuteWhenLostFocus");

		public static StaticString MusicIntervalDuration = new StaticString("MusicIntervalDuration");

		public static StaticString HeadphoneMode = new StaticString("HeadphoneMode");

		public static StaticString SpeakerConfiguration = new StaticString("SpeakerConfiguration");

		public static StaticString ActivateUnitVoices = new StaticString("ActivateUnitVoices");

		private static string categoryName = "Audio";

		private IAudioOptionsService audioOptionsService
		{
			get;
			set;
		}

		private IGameplaySettingsService gameplaySettingsService
		{
			get;
			set;
		}

		public override string SettingCategoryName
		{
			get
			{
				return AudioSettingsGroup.categoryName;
			}
		}

		internal override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			// The two services are awaited in sequence, so the gameplay service is bound only
			// after the audio service.
			yield return Services.DoWaitForBindService<IAudioOptionsService>(delegate(IAudioOptionsService service)
			{
				this.audioOptionsService = service;
			} );
			yield return Services.DoWaitForBindService<IGameplaySettingsService>(delegate(IGameplaySettingsService service)
			{
				this.gameplaySettingsService = service;
			} );
		}

		internal override void PreUnload()
		{
			this.audioOptionsService = null;
			this.gameplaySettingsService = null;
			base.PreUnload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			this.resetToDefaultButton.UITransform.VisibleSelf = false;
			base.AddToggle(AudioSettingsGroup.MasterEnabled, this.audioOptionsService.MasterEnabled, delegate(bool value)
			{
				this.audioOptionsService.MasterEnabled = value;
			} );
			float masterLevel = this.audioOptionsService.MasterVolume;
			// A muted channel is shown at 0 % instead of its stored volume. For example,
			// MusicEnabled false with MusicVolume 0.8 gives a music slider at 0.
			float musicLevel = (!this.audioOptionsService.MusicEnabled) ? 0f : this.audioOptionsService.MusicVolume;
			float sfxLevel = (!this.audioOptionsService.SFXEnabled) ? 0f : this.audioOptionsService.SFXVolume;
			float guiLevel = (!this.audioOptionsService.GUIEnabled) ? 0f : this.audioOptionsService.GUIVolume;
			float voiceLevel = (!this.audioOptionsService.VoiceEnabled) ? 0f : this.audioOptionsService.VoiceVolume;
			// Each slider runs from 0 to 100 in steps of 1, so a stored level is multiplied by
			// 100. For example, 0.45 is shown as 45.
			base.AddSlider(AudioSettingsGroup.MasterVolume, 0f, 100f, 1f, SettingSlider.ShowText.Percent, masterLevel * 100f, MasterVolumeSlider_ValueChange);
			base.AddSlider(AudioSettingsGroup.MusicVolume, 0f, 100f, 1f, SettingSlider.ShowText.Percent, musicLevel * 100f, MusicVolumeSlider_ValueChange);
			base.AddSlider(AudioSettingsGroup.SFXVolume, 0f, 100f, 1f, SettingSlider.ShowText.Percent, sfxLevel * 100f, SFXVolumeSlider_ValueChange);
			base.AddSlider(AudioSettingsGroup.GUIVolume, 0f, 100f, 1f, SettingSlider.ShowText.Percent, guiLevel * 100f, GUIVolumeSlider_ValueChange);
			base.AddSlider(AudioSettingsGroup.VoiceVolume, 0f, 100f, 1f, SettingSlider.ShowText.Percent, voiceLevel * 100f, VoiceVolumeSlider_ValueChange);
			base.AddToggle(AudioSettingsGroup.MuteWhenLostFocus, this.audioOptionsService.MuteWhenLostFocus, delegate(bool value)
			{
				this.audioOptionsService.MuteWhenLostFocus = value;
			} );
			// Unlike the volumes, the interval is passed through unscaled: the slider runs from 0
			// to 120 in steps of 10 and is shown as an integer.
			base.AddSlider(AudioSettingsGroup.MusicIntervalDuration, 0f, 120f, 10f, SettingSlider.ShowText.Int, this.audioOptionsService.MusicIntervalDuration, delegate(float value)
			{
				this.audioOptionsService.MusicIntervalDuration = value;
			} );
			base.AddToggle(AudioSettingsGroup.HeadphoneMode, this.audioOptionsService.HeadphoneMode, delegate(bool value)
			{
				this.audioOptionsService.HeadphoneMode = value;
			} );
			// The speaker configuration list is left out on the RuntimePlatform.Stadia target.
			// Refresh applies the same check so that it only looks up rows that were actually
			// added.
			if (UnityEngine.Application.platform != RuntimePlatform.Stadia)
			{
				base.AddEnumDropList(AudioSettingsGroup.SpeakerConfiguration, this.audioOptionsService.SpeakerConfiguration, delegate(object value)
				{
					this.audioOptionsService.SpeakerConfiguration = (Cyrotor.Wwise.Audio.SpeakerConfiguration)value;
				} );
			}
			base.AddToggle(AudioSettingsGroup.ActivateUnitVoices, this.gameplaySettingsService.ActivateUnitVoices, delegate(bool value)
			{
				this.gameplaySettingsService.ActivateUnitVoices = value;
			} );
		}

		protected override void OnEndHide(bool instant)
		{
			this.RemoveAll();
			base.OnEndHide(instant);
		}

		/// <summary>
		/// Every row except the master toggle is shown only while MasterEnabled is true, so turning
		/// master audio off collapses the panel to that single toggle.
		/// </summary>
		protected override void Refresh()
		{
			base.Refresh();
			bool enabled = this.audioOptionsService.MasterEnabled;
			base.GetSettingItem(AudioSettingsGroup.MasterVolume).Visible = enabled;
			base.GetSettingItem(AudioSettingsGroup.MusicVolume).Visible = enabled;
			base.GetSettingItem(AudioSettingsGroup.SFXVolume).Visible = enabled;
			base.GetSettingItem(AudioSettingsGroup.GUIVolume).Visible = enabled;
			base.GetSettingItem(AudioSettingsGroup.VoiceVolume).Visible = enabled;
			base.GetSettingItem(AudioSettingsGroup.MuteWhenLostFocus).Visible = enabled;
			base.GetSettingItem(AudioSettingsGroup.MusicIntervalDuration).Visible = enabled;
			base.GetSettingItem(AudioSettingsGroup.HeadphoneMode).Visible = enabled;
			if (UnityEngine.Application.platform != RuntimePlatform.Stadia)
			{
				base.GetSettingItem(AudioSettingsGroup.SpeakerConfiguration).Visible = enabled;
			}
			base.GetSettingItem(AudioSettingsGroup.ActivateUnitVoices).Visible = enabled;
		}

		/// <summary>
		/// Converts the percent back to a fraction. For example, 45 is stored as 0.45.
		/// </summary>
		private void MasterVolumeSlider_ValueChange(float value)
		{
			this.audioOptionsService.MasterVolume = value * 0.01f;
		}

		/// <summary>
		/// The channel is enabled when the slider moves above 0, but moving it to 0 leaves the
		/// enabled flag as it was. For example, with music disabled, 30 sets MusicEnabled true and
		/// MusicVolume 0.3; with music enabled, 0 keeps it enabled at volume 0. The same rule holds
		/// for the SFX, GUI and voice sliders below.
		/// </summary>
		private void MusicVolumeSlider_ValueChange(float value)
		{
			this.audioOptionsService.MusicEnabled = (this.audioOptionsService.MusicEnabled || value > 0f);
			this.audioOptionsService.MusicVolume = value * 0.01f;
		}

		private void SFXVolumeSlider_ValueChange(float value)
		{
			this.audioOptionsService.SFXEnabled = (this.audioOptionsService.SFXEnabled || value > 0f);
			this.audioOptionsService.SFXVolume = value * 0.01f;
		}

		private void GUIVolumeSlider_ValueChange(float value)
		{
			this.audioOptionsService.GUIEnabled = (this.audioOptionsService.GUIEnabled || value > 0f);
			this.audioOptionsService.GUIVolume = value * 0.01f;
		}

		private void VoiceVolumeSlider_ValueChange(float value)
		{
			this.audioOptionsService.VoiceEnabled = (this.audioOptionsService.VoiceEnabled || value > 0f);
			this.audioOptionsService.VoiceVolume = value * 0.01f;
		}
	}
}
