/*
 * Event data for each narrator sentence transition, pairing the sentence's audio event handle with
 * the state it has just entered.
 */
using Cyrotor.Wwise.Audio;
using System;

namespace Cyrotor.Mercury.Audio
{
	public class AudioNarratorSentenceStateChangedEventArgs : EventArgs
	{
		public AudioEventHandle AudioEventHandle { get; private set; }

		public AudioNarratorManager.SentenceState State { get; private set; }

		public AudioNarratorSentenceStateChangedEventArgs(AudioEventHandle audioEventHandle, AudioNarratorManager.SentenceState state)
		{
			AudioEventHandle = audioEventHandle;
			State = state;
		}
	}
}
