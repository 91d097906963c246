// Stand-in for the game's data CameraSequenceAction_ShowNuclearExplosion.
namespace Cyrotor.Mercury.Data.Presentation
{
	public class CameraSequenceAction_ShowNuclearExplosion : Cyrotor.Mercury.Data.CameraSequenceAction
	{
		public bool RemainingAtOnce;
	}
}
