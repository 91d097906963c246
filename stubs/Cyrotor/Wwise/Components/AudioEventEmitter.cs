// Stand-in for the audio layer's component that sends named audio events to the audio modules.
using System.Collections.Generic;

namespace Cyrotor.Wwise.Components
{
	public class AudioEventEmitter : UnityEngine.MonoBehaviour
	{
		private readonly List<StaticString> sentAudioEvents = new List<StaticString>();

		public IReadOnlyList<StaticString> SentAudioEvents
		{
			get
			{
				return this.sentAudioEvents;
			}
		}

		public void SendAudioEvent(StaticString audioEventName)
		{
			this.sentAudioEvents.Add(audioEventName);
		}
	}
}
