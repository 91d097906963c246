// Stand-in for the audio layer's service that holds the audio modules and hands them audio events.
namespace Cyrotor.Wwise.Audio
{
	public interface IAudioModulesService : Cyrotor.Framework.IService
	{
		void SendAudioEvent(StaticString audioEventName, params object[] args);

		T GetAudioModule<T>() where T : AudioModule;

		bool TryGetAudioModule<T>(ref T audioModule) where T : AudioModule;
	}
}
