// Stand-in for the game's data CameraSequenceAction_Zoom.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction_Zoom
	{
	}
}
