// Stand-in for the maker's UI audio controller and profile (inert).
namespace Cyrotor.UI.Audio
{
	public class AudioController
	{
		public AudioProfile Profile { get; set; }

		public bool TryTriggerEvent(object audioEvent)
		{
			return false;
		}
	}

	public class AudioProfile
	{
		public object[] Events { get; private set; }

		public void Initialize(params object[] events)
		{
			this.Events = events;
		}
	}

	public interface IAudioControllerOwner
	{
		void InitializeAudioProfile(AudioProfile audioProfile);
	}
}
