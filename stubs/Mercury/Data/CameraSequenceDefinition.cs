// Stand-in for the game's data CameraSequenceDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceDefinition : OdinDatatableElement
	{
		public Cyrotor.Mercury.Data.CameraSequenceAction[] Actions;
		public Cyrotor.Mercury.Data.CameraSequenceScopeType Scope;
		public Cyrotor.Wwise.Audio.AudioEventHandleReference SequenceEndAudioEvent;
		public Cyrotor.Wwise.Audio.AudioEventHandleReference SequenceStartAudioEvent;
		public bool Skippable;
	}
}
