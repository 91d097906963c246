// Stand-in for the maker's UI audio controller and profile (inert).
using System;

namespace Cyrotor.UI.Audio
{
	[Serializable]
	public class AudioController
	{
		public AudioProfile Profile { get; set; }

		public StaticString LastTriggeredEvent { get; private set; }

		public bool TryTriggerEvent(StaticString audioEvent)
		{
			this.LastTriggeredEvent = audioEvent;
			return false;
		}
	}

	[Serializable]
	public class AudioProfile : UnityEngine.ScriptableObject
	{
		public StaticString[] Events { get; private set; }

		public void Initialize(params StaticString[] events)
		{
			this.Events = events;
		}
	}

	public interface IAudioControllerOwner
	{
		AudioController AudioController { get; }

		void InitializeAudioProfile(AudioProfile audioProfile);
	}
}
