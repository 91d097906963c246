// Stand-in for the game's data CameraSequenceAction_ActionWithPrerequisite.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction_ActionWithPrerequisite : Cyrotor.Mercury.Data.CameraSequenceAction
	{
		[System.Flags]
		public enum ActionPrerequisites
		{
			None = 0,
		}

		public Cyrotor.Mercury.Data.CameraSequenceAction Action;
		public Cyrotor.Mercury.Data.CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites ActionPrerequisite;
		public string NarratorEntryName;
	}
}
