// Stand-in for the game's data CameraSequenceAction_PanOverSettlement.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction_PanOverSettlement : Cyrotor.Mercury.Data.CameraSequenceAction
	{
		public float Duration;
		public Cyrotor.Mercury.Data.CameraSequencePanType PanType;
		public UnityEngine.Vector2 PosOnScreen;
		public float RevealDistance;
		public float TileAfter;
		public float TileBefore;
		public float WaitAtStart;
		public float ZoomLevel;
	}
}
