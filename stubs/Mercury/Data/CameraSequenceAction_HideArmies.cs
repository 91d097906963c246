// Stand-in for the game's data CameraSequenceAction_HideArmies.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction_HideArmies : Cyrotor.Mercury.Data.CameraSequenceAction
	{
		public bool RestoreAtEnd;
	}
}
