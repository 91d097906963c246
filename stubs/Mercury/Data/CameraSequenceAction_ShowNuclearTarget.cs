// Stand-in for the game's data CameraSequenceAction_ShowNuclearTarget.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction_ShowNuclearTarget : Cyrotor.Mercury.Data.CameraSequenceAction
	{
		public UnityEngine.Vector2 PosOnScreen;
		public float ZoomDuration;
		public float ZoomLevel;
	}
}
