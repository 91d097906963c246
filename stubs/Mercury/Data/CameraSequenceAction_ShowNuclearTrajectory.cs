// Stand-in for the game's data CameraSequenceAction_ShowNuclearTrajectory.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction_ShowNuclearTrajectory : Cyrotor.Mercury.Data.CameraSequenceAction
	{
		public float ZoomDuration;
		public float ZoomLevel;
	}
}
