// Stand-in for the game's data UnitVoiceSet: the audio events of one voice, by key.
using System.Collections.Generic;
using Cyrotor.Wwise.Audio;

namespace Cyrotor.Mercury.Data.Audio
{
	public class UnitVoiceSet
	{
		public UnitVoiceGender Gender;

		public Dictionary<UnitVoiceKey, AudioEventHandle> AudioEventHandles = new Dictionary<UnitVoiceKey, AudioEventHandle>();

		public AudioEventHandle GetAudioEventHandle(UnitVoiceKey unitVoiceKey)
		{
			return this.AudioEventHandles.TryGetValue(unitVoiceKey, out AudioEventHandle audioEventHandle) ? audioEventHandle : null;
		}
	}
}
