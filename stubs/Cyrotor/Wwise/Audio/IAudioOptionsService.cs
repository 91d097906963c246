// Stand-in for the audio layer's service that holds the player's audio options.
using System;

namespace Cyrotor.Wwise.Audio
{
	public interface IAudioOptionsService : Cyrotor.Framework.IService
	{
		event EventHandler<MusicIntervalDurationChangeEventArgs> OnMusicIntervalDurationChange;

		bool MasterEnabled { get; set; }

		float MasterVolume { get; set; }

		bool MusicEnabled { get; set; }

		float MusicVolume { get; set; }

		bool SFXEnabled { get; set; }

		float SFXVolume { get; set; }

		bool GUIEnabled { get; set; }

		float GUIVolume { get; set; }

		bool VoiceEnabled { get; set; }

		float VoiceVolume { get; set; }

		bool MuteWhenLostFocus { get; set; }

		float MusicIntervalDuration { get; set; }

		bool HeadphoneMode { get; set; }

		SpeakerConfiguration SpeakerConfiguration { get; set; }
	}
}
