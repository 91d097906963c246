// Stand-in for the audio layer's service that registers sound-emitting entities.
using UnityEngine;

namespace Cyrotor.Wwise.Audio
{
	public interface IAudioManagmentService : Cyrotor.Framework.IService
	{
		AudioEntityGUID RegisterAudioEntity(string name, params string[] tags);

		void UnregisterAudioEntity(AudioEntityGUID audioEntityGUID);

		void SetAudioEntityPosition(AudioEntityGUID audioEntityGUID, Vector3 position, Vector3 forward, Vector3 up);
	}
}
