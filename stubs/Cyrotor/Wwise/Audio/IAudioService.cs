// Stand-in for the audio layer's service that posts events and sets switches, states and parameters.
using Cyrotor.Wwise.Interop;

namespace Cyrotor.Wwise.Audio
{
	public interface IAudioService : Cyrotor.Framework.IService
	{
		uint Post2DEvent(AudioEventHandle audioEventHandle);

		uint Post2DEvent(AudioEventHandle audioEventHandle, AkCallbackType callbackType, AkCallbackManager.EventCallback callback, object cookie);

		uint PostEvent(AudioEventHandle audioEventHandle, AudioEntityGUID audioEntityGUID);

		uint PostEvent(AudioEventHandle audioEventHandle, AudioEntityGUID audioEntityGUID, AkCallbackType callbackType, AkCallbackManager.EventCallback callback, object cookie);

		void ExecuteActionOn2DEvent(AudioEventHandle audioEventHandle, AkActionOnEventType actionType, int transitionDuration, AkCurveInterpolation curveInterpolation);

		void ExecuteActionOnEvent(AudioEventHandle audioEventHandle, AkActionOnEventType actionType, AudioEntityGUID audioEntityGUID, int transitionDuration, AkCurveInterpolation curveInterpolation);

		void StopPlayingID(uint playingID, int transitionDuration, AkCurveInterpolation curveInterpolation);

		void Set2DSwitch(AudioSwitchHandle audioSwitchHandle);

		void SetSwitch(AudioSwitchHandle audioSwitchHandle, AudioEntityGUID audioEntityGUID);

		void SetState(AudioStateHandle audioStateHandle);

		void SetRTPCValue(AudioGameParameterHandle audioGameParameterHandle, float value);

		void SetRTPCValue(AudioGameParameterHandle audioGameParameterHandle, float value, AudioEntityGUID audioEntityGUID);
	}
}
