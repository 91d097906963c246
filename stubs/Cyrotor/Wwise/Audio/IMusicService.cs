// Stand-in for the audio layer's music service that holds and starts the music layers.
namespace Cyrotor.Wwise.Audio
{
	public interface IMusicService : Cyrotor.Framework.IService
	{
		event System.Action<MusicLayer, string> MarkerReached;

		MusicLayer GetOrCreateMusicLayer(int id, string name);

		void StartMusicLayer(int id);

		void StopMusicLayer(int id);

		void StopAllMusicLayers();
	}
}
