// Stand-in for the game's data CameraSequenceAction_CinematicMode.
namespace Cyrotor.Mercury.Data
{
	public enum CameraSequenceAction_CinematicMode
	{
		None = 0,
		RestoreAtEnd = 1,
	}
}
