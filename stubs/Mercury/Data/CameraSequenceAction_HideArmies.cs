// Stand-in for the game's data CameraSequenceAction_HideArmies.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction_HideArmies
	{
		public bool RestoreAtEnd;
	}
}
