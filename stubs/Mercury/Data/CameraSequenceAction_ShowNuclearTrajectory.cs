// Stand-in for the game's data CameraSequenceAction_ShowNuclearTrajectory.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction_ShowNuclearTrajectory
	{
		public float ZoomDuration;
		public float ZoomLevel;
	}
}
