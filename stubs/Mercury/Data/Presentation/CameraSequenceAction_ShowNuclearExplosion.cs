// Stand-in for the game's data CameraSequenceAction_ShowNuclearExplosion.
namespace Cyrotor.Mercury.Data.Presentation
{
	public class CameraSequenceAction_ShowNuclearExplosion
	{
		public bool RemainingAtOnce;
	}
}
