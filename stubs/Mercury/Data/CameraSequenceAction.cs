// Stand-in for the game's data CameraSequenceAction.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction
	{
		public bool Active;
		public bool GlobalRestrictionOverride;
		public dynamic PlayRestriction;

		public float Duration;
	}
}
