// Stand-in for the game's data CameraSequenceAction_ShowArmyEvolving.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction_ShowArmyEvolving : Cyrotor.Mercury.Data.CameraSequenceAction
	{
		public UnityEngine.Vector2 PosOnScreen;
		public float WaitAtStart;
		public float ZoomLevel;
	}
}
