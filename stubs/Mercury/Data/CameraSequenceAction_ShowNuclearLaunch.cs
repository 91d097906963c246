// Stand-in for the game's data CameraSequenceAction_ShowNuclearLaunch.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction_ShowNuclearLaunch : Cyrotor.Mercury.Data.CameraSequenceAction
	{
		public UnityEngine.Vector2 PosOnScreen;
		public float ZoomDuration;
		public float ZoomLevel;
	}
}
