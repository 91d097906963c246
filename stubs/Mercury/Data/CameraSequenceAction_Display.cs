// Stand-in for the game's data CameraSequenceAction_Display.
namespace Cyrotor.Mercury.Data
{
	public struct CameraSequenceAction_Display
	{
	}
}
