// Stand-in for the game's data CameraSequenceAction_Zoom.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction_Zoom : Cyrotor.Mercury.Data.CameraSequenceAction
	{
		public enum FocusTargetType
		{
			None = 0,
			CenterOfScreen = 1,
			Capital = 2,
			AttackerPosition = 3,
			TargetPosition = 4,
		}

		public FocusTargetType FocusTarget;
		public UnityEngine.Vector2 PosOnScreen;
		public float ZoomDuration;
		public float ZoomLevel;
	}
}
