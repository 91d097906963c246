// Stand-in for the audio layer's base of the components that react to audio events.
using System.Collections;

namespace Cyrotor.Wwise.Audio
{
	public abstract class AudioModule : UnityEngine.MonoBehaviour
	{
		public bool IsLoaded { get; private set; }

		protected virtual IEnumerator Load(IAudioService audioService)
		{
			yield break;
		}

		protected virtual void Release()
		{
		}

		protected virtual void ProcessAudioEvent(StaticString audioEventName, object[] args)
		{
		}

		internal IEnumerator DoLoad(IAudioService audioService)
		{
			yield return this.Load(audioService);
			this.IsLoaded = true;
		}

		internal void DoRelease()
		{
			if (this.IsLoaded)
			{
				this.IsLoaded = false;
				this.Release();
			}
		}

		internal void DoProcessAudioEvent(StaticString audioEventName, object[] args)
		{
			this.ProcessAudioEvent(audioEventName, args);
		}
	}
}
