// Stand-in for the game's data UIVideo.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class UIVideo
	{
		public float Duration;
		public event System.Action<UIVideo> FinishedPlaying;
		public string Path;
		public event System.Action<UIVideo> ReadyToPlay;
		public float Time;
		public bool enabled;

		public void LoadIfNecessary()
		{
		}

		public void Pause()
		{
		}

		public void Play()
		{
		}

		public void Stop()
		{
		}
	}
}
