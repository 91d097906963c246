// Stand-in for the maker's UI video renderer: holds its path and time; video playback is inert.
namespace Cyrotor.UI.Renderers
{
	public class UIVideo : UIAbstractImage
	{
		public float Duration;
		public string Path;
		public float Time;

		public event System.Action<UIVideo> FinishedPlaying;

		public event System.Action<UIVideo> ReadyToPlay;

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
