// Stand-in for the game's data CameraSequenceAction.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction
	{
		public bool Active;
		public bool GlobalRestrictionOverride;
		public Cyrotor.Mercury.Data.CameraSequenceRestrictionType PlayRestriction;
		public Cyrotor.Wwise.Audio.AudioEventHandleReference ActionStartAudioEvent;
		public Cyrotor.Wwise.Audio.AudioEventHandleReference ActionEndAudioEvent;
		public Cyrotor.Wwise.Audio.AudioEventHandleReference ActionSkipAudioEvent;
		public string Note;

		public float Duration;
	}
}
