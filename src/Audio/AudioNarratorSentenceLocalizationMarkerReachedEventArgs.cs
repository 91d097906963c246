/*
 * Event data raised when the current narrator sentence reaches a Wwise marker, carrying that
 * sentence's handle and the marker label taken from the callback.
 */
using Cyrotor.Wwise.Audio;
using System;

namespace Cyrotor.Mercury.Audio
{
	public class AudioNarratorSentenceLocalizationMarkerReachedEventArgs : EventArgs
	{
		public AudioEventHandle AudioEventHandle { get; private set; }

		public string LocalizationMarkerLabel { get; private set; }

		public AudioNarratorSentenceLocalizationMarkerReachedEventArgs(AudioEventHandle audioEventHandle, string localizationMarkerLabel)
		{
			AudioEventHandle = audioEventHandle;
			LocalizationMarkerLabel = localizationMarkerLabel;
		}
	}
}
