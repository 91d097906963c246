// Stand-in for the engine's VideoPlayer and VideoClip: playback is inert.
namespace UnityEngine.Video
{
	public sealed class VideoClip : Object
	{
		private VideoClip()
		{
		}

		public double length => 0d;
		public string originalPath => string.Empty;
	}

	public sealed class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);

		public event EventHandler prepareCompleted;

		public event EventHandler loopPointReached;

		public event EventHandler started;

		public VideoClip clip { get; set; }
		public string url { get; set; } = string.Empty;
		public VideoSource source { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool isLooping { get; set; }
		public bool isPlaying { get; private set; }
		public bool isPaused { get; private set; }
		public bool isPrepared { get; private set; }
		public double time { get; set; }
		public double length => 0d;
		public RenderTexture targetTexture { get; set; }
		public Texture texture => this.targetTexture;

		public void Prepare()
		{
			this.isPrepared = true;
			this.prepareCompleted?.Invoke(this);
		}

		/// <summary>
		/// In Unity, playback and its events come on later frames; here started and then
		/// loopPointReached are raised before Play returns, and isPlaying ends up false.
		/// </summary>
		public void Play()
		{
			this.isPlaying = true;
			this.isPaused = false;
			this.started?.Invoke(this);
			this.isPlaying = false;
			this.loopPointReached?.Invoke(this);
		}

		public void Pause()
		{
			this.isPaused = true;
		}

		public void Stop()
		{
			this.isPlaying = false;
			this.isPaused = false;
		}
	}

	public enum VideoSource
	{
		VideoClip = 0,
		Url = 1
	}
}
