// Stand-in for the game's data CameraSequenceAction_ShowNuclearExplosion.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction_ShowNuclearExplosion : Cyrotor.Mercury.Data.CameraSequenceAction
	{
		public bool RemainingAtOnce;
	}
}
