// Stand-in for the audio layer's component that registers its object as a sound-emitting entity.
using Cyrotor.Wwise.Audio;

namespace Cyrotor.Wwise.Components
{
	public class AudioEntity : UnityEngine.MonoBehaviour
	{
		private static ulong nextGuid = 1;

		private AudioEntityGUID audioEntityGUID = new AudioEntityGUID(AudioEntity.nextGuid++);

		public AudioEntityGUID AudioEntityGUID
		{
			get
			{
				return this.audioEntityGUID;
			}
		}

		public AudioEntityGUID Guid
		{
			get
			{
				return this.audioEntityGUID;
			}
		}

		public string EntityName { get; set; }

		public bool Initialized
		{
			get
			{
				return this.audioEntityGUID.IsValid;
			}
		}
	}
}
