// Stand-in for the maker's UI video renderer: holds its path and time; nothing is decoded, so a movie given by its path is prepared at once and, played, ends at once, as a movie of no frames.
namespace Cyrotor.UI.Renderers
{
	public class UIVideo : UIAbstractImage
	{
		public float Duration;
		public float Time;

		private string path;

		public event System.Action<UIVideo> FinishedPlaying;

		public event System.Action<UIVideo> ReadyToPlay;

		public string Path
		{
			get
			{
				return this.path;
			}

			set
			{
				this.path = value;
				if (!string.IsNullOrEmpty(value))
				{
					this.ReadyToPlay?.Invoke(this);
				}
			}
		}

		public void Pause()
		{
		}

		public void Play()
		{
			if (!string.IsNullOrEmpty(this.path))
			{
				this.FinishedPlaying?.Invoke(this);
			}
		}

		public void Stop()
		{
		}
	}
}
