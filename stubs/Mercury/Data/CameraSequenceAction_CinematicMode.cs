// Stand-in for the game's data CameraSequenceAction_CinematicMode.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction_CinematicMode : Cyrotor.Mercury.Data.CameraSequenceAction
	{
		public bool RestoreAtEnd;
	}
}
