// Stand-in for the game's interop enum CameraSequenceState.
namespace Cyrotor.Mercury.Interop
{
	public enum CameraSequenceState
	{
		None,
		Released
	}
}
