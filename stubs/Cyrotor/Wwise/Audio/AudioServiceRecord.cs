// Stand-in for one call the audio layer received, kept so a caller can read back what was asked of the sound engine.
namespace Cyrotor.Wwise.Audio
{
	public enum AudioServiceCallType
	{
		PostEvent,
		ExecuteActionOnEvent,
		StopPlayingID,
		SetSwitch,
		SetState,
		SetRTPCValue,
		SendAudioEvent,
		StartMusicLayer,
		StopMusicLayer,
	}

	public struct AudioServiceRecord
	{
		public AudioServiceCallType CallType;

		public AudioHandle Handle;

		public AudioEntityGUID AudioEntityGUID;

		public uint PlayingID;

		public float Value;

		public StaticString AudioEventName;

		public object[] Arguments;

		public override string ToString()
		{
			string target = this.Handle != null ? this.Handle.Name : (this.AudioEventName != null ? this.AudioEventName.ToString() : string.Empty);
			return string.Format("{0} {1} entity={2} playing={3} value={4}", this.CallType, target, this.AudioEntityGUID, this.PlayingID, this.Value);
		}
	}
}
