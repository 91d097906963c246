// Stand-in for the game's data CameraSequenceAction_ShowNuclearTarget.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction_ShowNuclearTarget
	{
		public UnityEngine.Vector2 PosOnScreen;
		public float ZoomDuration;
		public float ZoomLevel;
	}
}
