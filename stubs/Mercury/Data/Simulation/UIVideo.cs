// Stand-in for the game's data UIVideo.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class UIVideo
	{
		public float Duration;
		public dynamic FinishedPlaying;
		public string Path;
		public dynamic ReadyToPlay;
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
