/*
 * Service contract for narrator sentences. A sentence is played or stopped by its
 * AudioEventHandle, or the current one is stopped without a handle. Events report state changes
 * and reached localization markers.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Wwise.Audio;

namespace Cyrotor.Mercury.Audio
{
	public interface IAudioNarratorService : IService
	{
		event EventHandler<AudioNarratorSentenceStateChangedEventArgs> SentenceStateChange;

		event EventHandler<AudioNarratorSentenceLocalizationMarkerReachedEventArgs> SentenceLocalizationMarkerReached;

		void PlaySentence(AudioEventHandle audioEventHandle);

		void StopSentence(AudioEventHandle audioEventHandle);

		void StopCurrentSentence();
	}
}
