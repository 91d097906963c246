// Stand-in for the audio layer's emitter component; nothing is played, posted events are recorded.
using System.Collections.Generic;
using Cyrotor.Wwise.Audio;
using Cyrotor.Wwise.Interop;
using UnityEngine;

namespace Cyrotor.Wwise.Components
{
	public class AudioEmitter : AudioEntity
	{
		private readonly List<AudioEventHandle> postedEvents = new List<AudioEventHandle>();

		private readonly Dictionary<AudioGameParameterHandle, float> gameParameters = new Dictionary<AudioGameParameterHandle, float>();

		private readonly List<AudioSwitchHandle> switches = new List<AudioSwitchHandle>();

		private uint nextPlayingId = 1;

		public IReadOnlyList<AudioEventHandle> PostedEvents
		{
			get
			{
				return this.postedEvents;
			}
		}

		public IReadOnlyList<AudioSwitchHandle> Switches
		{
			get
			{
				return this.switches;
			}
		}

		public IReadOnlyDictionary<AudioGameParameterHandle, float> GameParameters
		{
			get
			{
				return this.gameParameters;
			}
		}

		public Vector3 Position { get; set; }

		public float OptimisationValue { get; private set; }

		public uint PostEvent(AudioEventHandle audioEventHandle)
		{
			if (audioEventHandle == null)
			{
				return 0;
			}
			this.postedEvents.Add(audioEventHandle);
			return this.nextPlayingId++;
		}

		public void ExecuteActionOnEvent(AudioEventHandle audioEventHandle, AkActionOnEventType actionType, int transitionDuration, AkCurveInterpolation curveInterpolation)
		{
		}

		public void SetSwitch(AudioSwitchHandle audioSwitchHandle)
		{
			if (audioSwitchHandle != null)
			{
				this.switches.Add(audioSwitchHandle);
			}
		}

		public void SetRTPCValue(AudioGameParameterHandle audioGameParameterHandle, float value)
		{
			if (audioGameParameterHandle != null)
			{
				this.gameParameters[audioGameParameterHandle] = value;
			}
		}

		public void SetOptimisationValue(float value, bool force)
		{
			this.OptimisationValue = value;
		}
	}
}
