// Stand-in for the game's data CameraSequenceAction.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction
	{
	}
}
