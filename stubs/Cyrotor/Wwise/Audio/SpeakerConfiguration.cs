// Stand-in for the audio layer's speaker configuration and option-change arguments.
using System;

namespace Cyrotor.Wwise.Audio
{
	public enum SpeakerConfiguration
	{
		Auto,
		Mono,
		Stereo,
		Quadraphonic,
		Surround51,
		Surround71,
	}

	public class MusicIntervalDurationChangeEventArgs : EventArgs
	{
		public MusicIntervalDurationChangeEventArgs(float musicIntervalDuration)
		{
			this.MusicIntervalDuration = musicIntervalDuration;
		}

		public float MusicIntervalDuration { get; private set; }
	}
}
