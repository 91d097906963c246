// Stand-in for the game's data CameraSequenceAction_ShowNuclearLaunch.
namespace Cyrotor.Mercury.Data.Presentation
{
	public class CameraSequenceAction_ShowNuclearLaunch
	{
	}
}
